/*
 * Makes sure the thread helper exists as soon as this component starts.
 */
using UnityEngine;
using dorrono.unity.Lib;

public class UnityThreadHelperController : MonoBehaviour
{
	private void Start()
	{
		UnityThreadHelper.EnsureHelper();
	}
}
