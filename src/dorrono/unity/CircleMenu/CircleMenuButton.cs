/*
 * Holds references to a circle-menu button's label Text and Button, assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dorrono.unity.CircleMenu
{
	public class CircleMenuButton : MonoBehaviour
	{

		public Text NameText;

		public Button Button;

		public CircleMenuButton()
		{
		}
	}
}
