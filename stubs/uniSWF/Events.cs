// Stand-in for uniSWF's pumpkin.events: events and their dispatch to listeners.
using System.Collections.Generic;

namespace pumpkin.events
{
	public delegate void EventCallback(CEvent e);

	public class CEvent
	{
		public const string ENTER_FRAME = "enterFrame";
		public const string CHANGED = "change";

		public string type;
		public object target;
		public object currentTarget;

		public CEvent(string type)
		{
			this.type = type;
		}
	}

	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_ENTER = "mouseEnter";
		public const string MOUSE_LEAVE = "mouseLeave";
		public const string MOUSE_MOVE = "mouseMove";

		public float stageX;
		public float stageY;

		public MouseEvent(string type) : base(type)
		{
		}
	}

	public class EventDispatcher
	{
		readonly Dictionary<string, List<EventCallback>> _listeners = new Dictionary<string, List<EventCallback>>();

		// The same listener added twice is kept once.
		public void addEventListener(string type, EventCallback listener)
		{
			List<EventCallback> list;
			if (!_listeners.TryGetValue(type, out list)) _listeners[type] = list = new List<EventCallback>();
			if (!list.Contains(listener)) list.Add(listener);
		}

		public void removeEventListener(string type, EventCallback listener)
		{
			List<EventCallback> list;
			if (_listeners.TryGetValue(type, out list)) list.Remove(listener);
		}

		internal bool hasListeners(string type)
		{
			List<EventCallback> list;
			return _listeners.TryGetValue(type, out list) && list.Count > 0;
		}

		// Calls this object's listeners with it as the current target; an exception a listener
		// throws is printed, as the engine does for any script callback.
		internal void notify(CEvent e)
		{
			List<EventCallback> list;
			if (!_listeners.TryGetValue(e.type, out list)) return;
			e.currentTarget = this;
			foreach (EventCallback listener in list.ToArray())
			{
				try
				{
					listener(e);
				}
				catch (System.Exception ex)
				{
					UnityEngine.Engine.PrintException(ex);
				}
			}
		}
	}
}
