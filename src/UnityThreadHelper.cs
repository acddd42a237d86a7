/*
 * Keeps one static main-thread Dispatcher and one TaskDistributor. Reading Dispatcher first calls
 * EnsureHelper, which under a lock creates at most one GameObject carrying this component, even
 * when several threads read it at once. That object's Update empties the dispatcher's queue on
 * every frame. Reading TaskDistributor creates no helper.
 */
using UnityEngine;
using UnityThreading;

/// <summary>
/// Lives on a GameObject of its own and runs the main-thread dispatcher's queue in Update.
/// </summary>
public class UnityThreadHelper : MonoBehaviour
{
	private static readonly object SyncRoot = new object();
	private static UnityThreadHelper _instance;
	private static readonly Dispatcher _dispatcher = new Dispatcher();
	private static readonly TaskDistributor _taskDistributor = new TaskDistributor();

	public static Dispatcher Dispatcher
	{
		get
		{
			EnsureHelper();
			return _dispatcher;
		}
	}

	public static TaskDistributor TaskDistributor
	{
		get
		{
			return _taskDistributor;
		}
	}

	public static void EnsureHelper()
	{
		lock (SyncRoot)
		{
			if (_instance == null)
			{
				Debug.Log("UnityThreadHelper.EnsureHelper(): creating helper");
				_instance = new GameObject("[UnityThreadHelper]").AddComponent<UnityThreadHelper>();
			}
		}
	}

	private void Update()
	{
		_dispatcher.ProcessTasks();
	}
}
