/*
 * Lets the A, S and D keys fire the skill slots on the three assigned buttons, acting when each
 * key is released.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyboardInput : MonoBehaviour {

	public Button skillActionNr1;
	public Button skillActionNr2;
	public Button skillActionNr3;

	// Update is called once per frame
	void Update () {

		// Release builds skip this block, so the shortcuts exist only in development builds.
		if ( Debug.isDebugBuild )
		{
			if ( Input.GetKeyUp( KeyCode.A ) )
			{
				SkillSlot skillSlot = skillActionNr1.GetComponent<SkillSlot>();
				if ( skillActionNr1 != null && skillSlot != null )
					skillSlot.activated();
			}

			if ( Input.GetKeyUp( KeyCode.S ) )
			{
				SkillSlot skillSlot = skillActionNr2.GetComponent<SkillSlot>();
				if ( skillActionNr2 != null && skillSlot != null )
					skillSlot.activated();
			}

			if ( Input.GetKeyUp( KeyCode.D ) )
			{
				SkillSlot skillSlot = skillActionNr3.GetComponent<SkillSlot>();
				if ( skillActionNr3 != null && skillSlot != null )
					skillSlot.activated();
			}
		}
	}
}
