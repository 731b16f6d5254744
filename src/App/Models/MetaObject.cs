/*
 * An object placed on a node, with its data, fog and virus flags and a counter.
 */
using App.Data;
using Unity.Components.Events;

namespace App.Models
{
	public class MetaObject : Changable
	{
		public  MetaObjectData              Data;
		public  bool                        WasWithFog;
		public  bool                        WithFog;
		public  bool                        WithVirus;
		public  int                         K1;
		
		public  WeakEvent<MetaObject>       Updated = new WeakEvent<MetaObject>();
		
		//
		// Public API
		//
		
		public void                         FireUpdated()
		{
			// Unlike the inherited Changed, Updated passes this object, so one handler can serve
			// many objects.
			Updated.Invoke(this);
		}
	}
}
