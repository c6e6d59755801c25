using UnityEngine;

namespace PlanetsDefense
{
	// The GUI skin the game's scripts are given (gameSetup.mySkin, bodyControl.mySkin): one style for every
	// name src looks up, by GUISkin.GetStyle("...") or by a string turned into a GUIStyle through GUI.skin.
	public static class Skins
	{
		// customStyles[0] is "box_horiz": gameSetup.Start gives customStyles[0] the same right padding as box_horiz.
		static readonly string[] StyleNames = {
			"box_horiz", "box_horiz_1k", "box_horiz_1m", "box_horiz_1g", "box_horiz_res", "box_horiz_txt",
			"menu_horiz", "plain_text", "plain_right_pad", "plain_bold", "plain_middle_up_text",
			"planet_box", "side_button", "textarea_large", "upgrade_box", "log_label", "score_label",
			"score_hall", "button_clean", "no_pad",
			"box", "label", "textfield", "horizontalsliderthumb"
		};

		public static GUISkin Make()
		{
			GUISkin skin = new GUISkin();
			skin.name = "planets_defense_skin";
			foreach (string styleName in StyleNames)
			{
				skin.AddStyle(styleName);
			}
			skin.customStyles = new GUIStyle[] { skin.AddStyle("box_horiz") };
			return skin;
		}
	}
}
