using DorteRia;
using UnityEngine;
using UnityEngine.Events;

// the in-game name of DorteRia.AnimationPlayer's Animator part
public static class DorteRiaAnimationManager
{
	public static void PlayMecanim(Animator animator_, string stateName_, UnityAction onComplete_ = null)
	{
		AnimationPlayer.PlayMecanim(animator_, stateName_, onComplete_);
	}

	public static void PlayMecanimLoop(Animator animator_, string stateName_)
	{
		AnimationCompletion.Of(animator_).Cancel();
		animator_.Play(stateName_);
	}

	// called each time a one-shot state played on this Animator ends
	public static void AddPersistentCompleteCallBack(Animator animator_, UnityAction callback_)
	{
		AnimationCompletion.Of(animator_).AddPersistent(callback_);
	}

	public static void RemovePersistentCompleteCallBack(Animator animator_, UnityAction callback_)
	{
		AnimationCompletion.Of(animator_).RemovePersistent(callback_);
	}
}
