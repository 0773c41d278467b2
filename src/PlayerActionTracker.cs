/*
 * Keeps one multicast handler per player action type: callers Subscribe and Unsubcribe handlers,
 * and TriggerAction invokes every handler of a type with that type as its argument.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerActionTracker : MonoBehaviour
{
	private Dictionary<Constants.PlayerRelated.EPlayerAction, Action<Constants.PlayerRelated.EPlayerAction>> _actionDict = new Dictionary<Constants.PlayerRelated.EPlayerAction, Action<Constants.PlayerRelated.EPlayerAction>>();

	public void Subscribe(Constants.PlayerRelated.EPlayerAction actionType, Action<Constants.PlayerRelated.EPlayerAction> action)
	{
		if (_actionDict.ContainsKey(actionType))
		{
			// Delegate.Combine appends, so handlers run in subscription order, and subscribing the
			// same handler twice makes it run twice.
			_actionDict[actionType] = (Action<Constants.PlayerRelated.EPlayerAction>)Delegate.Combine(_actionDict[actionType], action);
		}
		else
		{
			_actionDict[actionType] = action;
		}
	}

	public void Unsubcribe(Constants.PlayerRelated.EPlayerAction actionType, Action<Constants.PlayerRelated.EPlayerAction> action)
	{
		Dictionary<Constants.PlayerRelated.EPlayerAction, Action<Constants.PlayerRelated.EPlayerAction>> actionDict = _actionDict;
		Constants.PlayerRelated.EPlayerAction key = actionType;
		// The type must already have an entry, because the indexer read throws otherwise; removing
		// the last handler stores null, which TriggerAction skips.
		actionDict[key] = (Action<Constants.PlayerRelated.EPlayerAction>)Delegate.Remove(actionDict[key], action);
	}

	public void TriggerAction(Constants.PlayerRelated.EPlayerAction actionType)
	{
		// With no entry the handlers stay null, so triggering an unsubscribed action does nothing.
		_actionDict.TryGetValue(actionType, out var handlers);
		handlers?.Invoke(actionType);
	}
}
