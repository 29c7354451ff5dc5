// Stand-in for UnityEngine.Events: a UnityEvent's listeners are what the scene wires to it.
namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		UnityAction mCalls;

		public void AddListener(UnityAction call) => mCalls += call;
		public void Invoke() => mCalls?.Invoke();
	}
}
