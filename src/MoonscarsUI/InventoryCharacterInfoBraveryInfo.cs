/*
 * Fills one bravery row from a modifier: its small icon, then rich text with the name in bold, a
 * line break, and the localized description followed by the value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
	public class InventoryCharacterInfoBraveryInfo : MonoBehaviour
	{
		[SerializeField] private Image _icon;
		[SerializeField] private TextMeshProUGUI _text;

		public void Init(UnitModifierBase modifier)
		{
			_icon.sprite = modifier.IconSmall;
			_text.text = $"<b>{modifier.Name.ToLocalized()}</b>\n{modifier.InfoScreenDescription.ToLocalized()} {modifier.InfoScreenValue}";
			_text.SetLocalizedFont();
		}
	}
}
