/*
 * Base for boss action conditions. Init prepares state, IsConditionMet gates the action, and
 * ActionUsed records that it ran.
 */
using UnityEngine;

public abstract class ActionCondition : ScriptableObject
{
	public virtual void Init( GameObject self)
	{
		
	}
	public abstract bool IsConditionMet(GameObject self);

	public virtual void ActionUsed()
	{
		
	}
}
