/*
 * A tutorial destructible that reports its destruction to the tutorial controller and removes
 * itself at Start when the controller says it is unavailable.
 */
using UnityEngine;

public class DestructableTutorial : DestructableSimple
{
	protected override void DestroyThis()
	{
		base.DestroyThis();
		
		Singleton<TutorialController>.Instance.SpellDestructableDestroyed();
	}


	private void Start()
	{
		if (!Singleton<TutorialController>.Instance.MagicDestructableAvailable)
		{
			Destroy(gameObject);
			return;
		}
	}
}
