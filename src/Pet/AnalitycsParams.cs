/*
 * Holds an event name with a list of Firebase Parameters. The list constructor turns
 * inspector-editable string pairs into typed parameters, and GetParameters hands out the result.
 */
using UnityEngine;
using System.Collections.Generic;
using Firebase.Analytics;

namespace Pet
{
	[System.Serializable]
	public class AnalitycsEvent
	{
		public string eventName;

		private List<Parameter> parameters = new List<Parameter> ();

		public AnalitycsEvent(string name)
		{
			eventName = name;
		}

		public AnalitycsEvent(string name, params Parameter[] eventParameters)
		{
			eventName = name;
			// Null entries are skipped here, unlike in AddParameter.
			for(int i=0; i<eventParameters.Length; i++)
			{
				if(eventParameters[i]!=null)
					parameters.Add(eventParameters[i]);
			}
		}

		public AnalitycsEvent(string name, List<AnalitycsParameter> eventParameters)
		{
			eventName = name;

			foreach(AnalitycsParameter ap in eventParameters)
			{
				if(ap.valueType == ParameterValueType.Long)
				{
					// Convert.ToInt64 throws on text such as "10.5" or "abc", so a malformed Long
					// value aborts construction of the whole event.
					parameters.Add(new Parameter(ap.name, System.Convert.ToInt64(ap.value)));
				}
				else if(ap.valueType == ParameterValueType.Double)
				{
					parameters.Add(new Parameter(ap.name, System.Convert.ToDouble(ap.value)));
				}
				else
				{
					parameters.Add(new Parameter(ap.name, ap.value));
				}
			}
		}

		public void AddParameter(Parameter newParameter)
		{
			parameters.Add(newParameter);
		}
		public void AddParameter(params Parameter[] newParameters)
		{
			for(int i=0; i<newParameters.Length; i++)
			{
				parameters.Add(newParameters[i]);
			}
		}
		public Parameter[] GetParameters()
		{
			// ToArray returns a new array, so changes to it do not affect the stored list.
			return parameters.ToArray();
		}
	}

	[System.Serializable]
	public class AnalitycsParameter
	{
		public ParameterValueType valueType;
		public string name;
		public string value;

		public AnalitycsParameter(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
	}
}
