/*
 * Extends the simple destructible with a destroy sound and a save flag. Breaking it sets the flag,
 * and on load a flag already set removes the object, so it stays broken across sessions.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class DestructableOneTime : DestructableSimple
{
	[SerializeField][GlobalFlag] private string _useFlag = null;
	[SerializeField] private string _destroySoundID = null;

	protected override void DestroyThis()
	{
		base.DestroyThis();
		
		AudioController.Play(_destroySoundID, transform.position, null);

		if (!string.IsNullOrEmpty(_useFlag))
		{
			SaveSystem.SavesHandler.ActiveSave.GlobalFlags.SetFlag(_useFlag, true);
		}
	}


	protected override void Awake()
	{
		base.Awake();

		if (!string.IsNullOrEmpty(_useFlag))
		{
			bool? once = SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_useFlag);
			if (once.HasValue && once.Value)
			{
				Destroy(gameObject);
			}
		}
	}
}
