/*
 * Base for orders that a UnitController runs one at a time. Action starts the order, the
 * controller polls ValidateCompleted, and then it calls SuccessStop or Abort, each of which raises
 * its event.
 */
using System;

public abstract class UnitCommandBase
{
	protected UnitController _target;

	public event Action OnSuccess;

	public event Action OnAbort;

	public UnitCommandBase(UnitController target)
	{
		_target = target;
	}

	public abstract bool ValidateCompleted();

	public abstract void Action();

	public virtual void Abort()
	{
		this.OnAbort?.Invoke();
	}

	public virtual void SuccessStop()
	{
		this.OnSuccess?.Invoke();
	}
}
