/*
 * Shows a reward sprite chosen by name. Start stores the instance in the static commonItem field,
 * and SetImageIcon looks the name up in spriteListRewards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MysteryCommonItem : MonoBehaviour
{

		public static MysteryCommonItem commonItem = null;
		public Image iconImage;
		public Text discText, amountText;
		public List<Sprite> spriteListRewards;
		public Sprite tempS;

		void Start ()
		{
				commonItem = this;
		}

		public void SetImageIcon (string imageName)
		{
				iconImage.sprite = FindSpriteByName (spriteListRewards, imageName);   

		}

		private Sprite FindSpriteByName (List<Sprite> spriteList, string name)
		{
				foreach (Sprite _sprite in spriteList) {      
						if (_sprite.name == name)
								return _sprite;                          
				}
				// When no sprite name matches, tempS is returned.
				return tempS;
		}

}
