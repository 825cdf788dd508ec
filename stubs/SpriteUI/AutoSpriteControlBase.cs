// Part of the plain stand-in for the sprite UI toolkit: base of the tappable controls; takes a tap as the toolkit does.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	#region Fields
	public bool controlIsEnabled = true;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	private EZInputDelegate _inputDelegate;
	#endregion

	#region Properties
	public object Data { get; set; }
	#endregion

	#region Methods
	public void AddInputDelegate(EZInputDelegate del)
	{
		_inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		_inputDelegate -= del;
	}

	/// <summary>
	/// A finger pressed and lifted on the control: the input delegates get PRESS, then the control
	/// reacts and they get TAP, then methodToInvoke is called on scriptWithMethodToInvoke at once.
	/// A disabled, hidden or inactive control takes no input.
	/// </summary>
	public void Tap()
	{
		if (!TakesInput())
		{
			return;
		}
		SendInput(POINTER_INFO.INPUT_EVENT.PRESS);
		if (!TakesInput())
		{
			return;
		}
		OnTap();
		SendInput(POINTER_INFO.INPUT_EVENT.TAP);
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
		{
			InvokeByName(scriptWithMethodToInvoke, methodToInvoke);
		}
	}

	/// <summary>What the control itself does on a tap, before its delegates hear of it.</summary>
	protected virtual void OnTap()
	{
	}

	private bool TakesInput()
	{
		return this != null && controlIsEnabled && !IsHidden() && gameObject.activeInHierarchy;
	}

	private void SendInput(POINTER_INFO.INPUT_EVENT evt)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.targetObj = this;
		ptr.hitInfo.collider = GetComponent<Collider>();
		if (_inputDelegate != null)
		{
			_inputDelegate(ref ptr);
		}
	}

	private static void InvokeByName(MonoBehaviour script, string name)
	{
		for (Type type = script.GetType(); type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (method != null)
			{
				try
				{
					method.Invoke(script, null);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return;
			}
		}
		Debug.LogError("Trying to invoke method " + script.GetType().Name + "." + name + " which could not be called.");
	}
	#endregion
}
