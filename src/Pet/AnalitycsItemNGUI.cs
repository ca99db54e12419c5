/*
 * Builds one analytics event in Start, named from eventType when nameFromType is set and from
 * eventName otherwise. It sends the event to Analytics.Instance when NGUI reports a click or a
 * press-down that matches trigger.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pet
{
	public class AnalitycsItemNGUI : MonoBehaviour 
	{
		public Trigger trigger;
		public AnalitycsEventType eventType;
		public bool nameFromType;
		public string eventName;

		public AnalitycsEvent analitycsEvent;

		public List<AnalitycsParameter> eventParameters = new List<AnalitycsParameter>();

		void Start () 
		{
			if(nameFromType)
				eventName = eventType.ToString();

			if(eventParameters.Count>0)
				analitycsEvent = new AnalitycsEvent(eventName, eventParameters);
			else
				analitycsEvent = new AnalitycsEvent(eventName);
		}

		void OnClick ()
		{
			if(trigger == Trigger.OnClick)
				Execute();
		}

		void OnPress(bool isPressed)
		{
			// Release events, where isPressed is false, are ignored.
			if(isPressed && trigger == Trigger.OnPress)
			{
				Execute();
			}
		}

		void Execute()
		{
			if(Analytics.Instance)
				Analytics.Instance.AddLog(analitycsEvent);
		}
	}
}
