/*
 * Holds references to the circle menu's close button label and Button, assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dorrono.unity.CircleMenu
{
	public class CircleMenuCloseButton : MonoBehaviour
	{

		public Text NameText;

		public Button Button;

		public CircleMenuCloseButton()
		{
		}
	}
}
