/*
 * Finds the first OFX effect on a video event whose integer parameter, looked up by a fixed GUID
 * name, is nonzero, then zeroes it and bypasses the effect. Success or any exception is stored as
 * three strings under a current-user registry key via ScriptResult.
 */
using System;
using System.Windows.Forms;
using Sony.Vegas;

public class EntryPoint
{

	public void FromVegas(Vegas myvegas)
	{
		try {
			DoWork(myvegas);
		} catch (Exception e) {
			SaveErrorResult(e.Message);
		}
	}

	void DoWork(Vegas vegas)
	{
		vegas.Cursor.ToMilliseconds();

		Project pr = vegas.Project;
		if (pr == null)
			return;

		foreach (Track tr in pr.Tracks) {
			if (tr == null || !tr.IsVideo())
				continue;
			foreach (TrackEvent evt in tr.Events) {
				if (evt == null || !evt.IsVideo())
					continue;
				VideoEvent vevt = (VideoEvent)evt;
				foreach (Effect effect in vevt.Effects) {
					if (!effect.IsOFX)
						continue;
					OFXEffect ofxEffect = effect.OFXEffect;
					OFXParameter ofxParameter = ofxEffect.FindParameterByName("{BCDA0289-71C3-438a-BB60-6AFC1715AEAD}");
					if (ofxParameter == null)
						continue;
					OFXIntegerParameter intParameter = ofxParameter as OFXIntegerParameter;
					if (intParameter == null)
						continue;
					if (intParameter.Value == 0)
						continue;
					intParameter.Value = 0;
					intParameter.ParameterChanged();
					// Bypass is read after the parameter change. Only an effect that was active
					// gets bypassed and moves the cursor, and Result records whether it was
					// active.
					bool wasBypassed = effect.Bypass;
					if (!wasBypassed)
					{
						vegas.Cursor = evt.Start;
						effect.Bypass = true;
					}
					SaveResult(!wasBypassed);
					// Stops at the first match, so later effects stay untouched and nothing is
					// written when none matches.
					return;
				}
			}
		}
	}

	void SaveErrorResult(string error) {
		var result = new ScriptResult(true, error ?? String.Empty, false);
		this.WriteResultToRegistry(result);
	}

	void SaveResult(bool pluginWasEnabled) {
		var result = new ScriptResult(false, String.Empty, pluginWasEnabled);
		this.WriteResultToRegistry(result);
	}

	private void WriteResultToRegistry(ScriptResult result) {
		// CreateSubKey opens or creates the key, and each call overwrites all three values, e.g.
		// Error "False", ErrorMessage "", Result "True".
		using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GalnoNor\VegasScriptResult"))
		{
			key.SetValue("Error", result.Error.ToString(), Microsoft.Win32.RegistryValueKind.String);
			key.SetValue("ErrorMessage", result.ErrorMessage, Microsoft.Win32.RegistryValueKind.String);
			key.SetValue("Result", result.Result.ToString(), Microsoft.Win32.RegistryValueKind.String);
		}
	}
}
