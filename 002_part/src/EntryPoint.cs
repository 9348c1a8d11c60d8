/*
 * Walks the OFX effects on every video event of the open project, zeroes a named integer parameter
 * wherever it is nonzero, re-enables that effect if it was bypassed, and records the outcome in
 * the current user's registry. FromVegas catches any exception from the walk and stores it as an
 * error result instead. Each change overwrites the same values, so the last one wins; if nothing
 * changes, nothing is written.
 */
using System;
using Sony.Vegas;
using Microsoft.Win32;

public class EntryPoint
{
	public void FromVegas(Vegas myvegas)
	{
		try
		{
			DoWork(myvegas);
		}
		catch (Exception e)
		{
			SaveErrorResult(e.Message);
		}
	}

	private void DoWork(Vegas vegas)
	{
		vegas.Cursor.ToMilliseconds();

		Project project = vegas.Project;
		if (project != null)
		{
			foreach (Track track in project.Tracks)
			{
				if (track != null && track.IsVideo())
				{
					foreach (TrackEvent trackEvent in track.Events)
					{
						if (trackEvent != null && trackEvent.IsVideo())
						{
							VideoEvent videoEvent = (VideoEvent)trackEvent;

							foreach (Effect effect in videoEvent.Effects)
							{
								if (effect.IsOFX)
								{
									OFXEffect ofxEffect = effect.OFXEffect;
									OFXParameter parameter = ofxEffect.FindParameterByName("{BCDA0289-71C3-438a-BB60-6AFC1715AEAD}");

									if (parameter != null)
									{
										OFXIntegerParameter integerParameter = parameter as OFXIntegerParameter;
										// Non-integer or already-zero parameters are skipped and
										// write no result.
										if (integerParameter != null && integerParameter.Value != 0)
										{
											integerParameter.Value = 0;
											integerParameter.ParameterChanged();
											// Bypass is read before clearing so the result reports
											// whether the effect had been disabled.
											bool wasBypassed = effect.Bypass;
											if (wasBypassed)
												effect.Bypass = false;

											SaveResult(wasBypassed);
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	private void SaveErrorResult(string error)
	{
		WriteResultToRegistry(new ScriptResult(true, error, false));
	}

	private void SaveResult(bool pluginWasDisabled)
	{
		WriteResultToRegistry(new ScriptResult(false, string.Empty, pluginWasDisabled));
	}

	private void WriteResultToRegistry(ScriptResult result)
	{
		using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GalnoNor\VegasScriptResult"))
		{
			// All three values are stored as strings, with booleans written as True or False.
			key.SetValue("Error", result.Error.ToString(), RegistryValueKind.String);
			key.SetValue("ErrorMessage", result.ErrorMessage, RegistryValueKind.String);
			key.SetValue("Result", result.Result.ToString(), RegistryValueKind.String);
		}
	}
}
