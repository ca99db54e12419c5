/*
 * Builds an event with a string, a float and a long parameter on Start and passes it to
 * Pet.Analytics.Instance.AddLog.
 */
using UnityEngine;
using Firebase.Analytics;

public class CreateEvenFromCodeExample : MonoBehaviour 
{
	public Pet.AnalitycsEvent analitycsEvent;

	void Start () 
	{
		CreateAnalitycsEvent();

		PushAnalitycsEvent(analitycsEvent);
	}


	void CreateAnalitycsEvent ()
	{
		string myEventName = "EventTypeName";

		analitycsEvent = new Pet.AnalitycsEvent(myEventName,
			new Parameter("ParameterName1", "Value"),
			new Parameter("ParameterName2", 10.01f),
			new Parameter("ParameterName3", 10L)
		);
	}

	/// <summary>
	/// When no Analytics instance exists, the event is simply not passed on.
	/// </summary>
	public void PushAnalitycsEvent (Pet.AnalitycsEvent analitycsEvent)
	{
		if(Pet.Analytics.Instance)
			Pet.Analytics.Instance.AddLog(analitycsEvent);
	}
}
