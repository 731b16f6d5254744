namespace Unity.Components.Events.Test
{
	/// <summary>
	/// FOR DEBUG PURPOSE ONLY.
	/// Owner of the events EventTest raises.
	/// </summary>
	public class Father
	{
		public WeakEvent Event = new WeakEvent();
		public WeakEvent<string> EventString = new WeakEvent<string>();
	}
}
