/*
 * Declares loading and storing of persisted settings, though some settings are only loaded; every
 * loader except the onboarding one takes a default value.
 */
using System;

namespace NorvoVo.Store
{
	public interface ISettingStore
	{
		OnboardingReadState LoadOnboardingReadState();
		void StoreOnboardingReadState(OnboardingReadState state);
		bool LoadPlaySound(bool defaultValue);
		bool LoadUseIEConfig(bool defaultValue);
		void StoreUseIEConfig(bool value);
		bool LoadOpenBrowser(bool defaultValue);
		bool LoadDisableLongRecording(bool defaultValue);
		string LoadVelretraId(string defaultValue);
		void StoreVelretraId(string velretraId);
		/// <summary>
		/// Null is allowed both as the default and as a stored expiry.
		/// </summary>
		DateTime? LoadProExpiresAt(DateTime? defaultValue);
		void StoreProExpiresAt(DateTime? expiresAt);
		string LoadSentryDeviceId(string defaultValue);
		void StoreSentryDeviceId(string deviceId);
	}

	public enum OnboardingReadState
	{
		/// <summary>
		/// Zero makes NOT_SET the enum's default value.
		/// </summary>
		NOT_SET = 0,
		READ = 1,
        READ_LATER = 2,
        FAILED_TO_SHOW = 3,
    }
}
