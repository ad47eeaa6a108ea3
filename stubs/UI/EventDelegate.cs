// Stand-in for the UI add-on's EventDelegate: calls a named method on a target, with parameters
// that each read a member of some object when the delegate runs.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class EventDelegate
{
	public class Parameter
	{
		readonly Object m_obj;
		readonly string m_field;

		/// <summary>Passes obj's member of that name (a field or property).</summary>
		public Parameter(Object obj, string field)
		{
			m_obj = obj;
			m_field = field;
		}

		public object value
		{
			get
			{
				PropertyInfo property = m_obj.GetType().GetProperty(m_field);
				return property != null ? property.GetValue(m_obj) : m_obj.GetType().GetField(m_field).GetValue(m_obj);
			}
		}
	}

	readonly MonoBehaviour m_target;
	readonly MethodInfo m_method;

	/// <summary>One slot for each of the method's arguments.</summary>
	public Parameter[] parameters;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		m_target = target;
		m_method = Engine.FindMethod(target.GetType(), methodName);
		parameters = new Parameter[m_method.GetParameters().Length];
	}

	/// <summary>Calls the method unless its target is gone.</summary>
	public bool Execute()
	{
		if (!m_target)
			return false;
		object[] args = new object[parameters.Length];
		for (int i = 0; i < args.Length; i++)
			args[i] = parameters[i] == null ? null : parameters[i].value;
		try
		{
			m_method.Invoke(m_target, args);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray())
			d.Execute();
	}
}
