/*
 * Hooks OnButtonPress to the button's onClick in Awake and unhooks it in OnDestroy; the handler
 * runs no code.
 */
using UnityEngine;

namespace MoonscarsUI
{
	public class SavePointRegainControlPanel : MonoBehaviour
	{
		[SerializeField] private ButtonExpanded _button;
		
		private void OnButtonPress()
		{
		}
		
		private void Awake()
		{ 
			_button.onClick.AddListener(OnButtonPress);
		}

		private void OnDestroy()
		{
			_button.onClick.RemoveListener(OnButtonPress);
		}
	}
}
