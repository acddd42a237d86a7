/*
 * Label and Toggle references that CircleMenuController fills and wires for toggle items.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dorrono.unity.CircleMenu
{
    public class CircleMenuToggle : MonoBehaviour
    {

        public Text NameText;

        public Toggle Toggle;
    }
}
