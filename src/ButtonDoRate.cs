/*
 * The button counts as active only once GameInfo reports its settings ready. It rechecks that
 * state when the ready event arrives, and when the network becomes available while settings are
 * still missing, it asks GameInfo to refresh them.
 */
using UnityEngine;

public class ButtonDoRate : ActiveInactiveButton
{
	// Overridden properties

	protected override bool IsActive
	{
		get
		{
			return Singleton<GameInfo>.Instance.GameSettingsIsReady;
		}
	}

	// Event handler

	[GEvents.EventHandler]
	void HandleGameSettingsReady(GameInfo.GameSettingsReady ev)
	{
		CheckEnabled();
	}

	// Overridden methods

	protected override void NetworkMakesAvailable()
	{
		if (!Singleton<GameInfo>.Instance.GameSettingsIsReady)
			Singleton<GameInfo>.Instance.ForceRefreshSettings();
	}
}
