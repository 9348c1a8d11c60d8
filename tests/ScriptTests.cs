/*
 * Tests two script assemblies, under the aliases P1 and P2, by calling each one's
 * EntryPoint.FromVegas on a project built in memory from the Sony.Vegas types, then reading what
 * it wrote under one registry key in HKEY_CURRENT_USER. The helpers build OFX effects that hold a
 * single parameter, wrap them in one video event on one video track, and Run clears the key before
 * each call. The tests expect a matching integer parameter to be set to 0 and reported, and a
 * script error to be written rather than thrown.
 */
extern alias P1;
extern alias P2;
using Microsoft.Win32;
using Sony.Vegas;
using Xunit;

// Both scripts write the same registry key, so all their tests stay in this one class and run one by one.
public class ScriptTests
{
	/// <summary>
	/// Run deletes this key before each call, so a missing key means the script wrote nothing.
	/// </summary>
	const string Key = @"SOFTWARE\GalnoNor\VegasScriptResult";
	const string Name = "{BCDA0289-71C3-438a-BB60-6AFC1715AEAD}";

	/// <summary>
	/// The effect holds only the given parameter, so Parameter can read it back at index 0.
	/// </summary>
	static Effect Ofx(OFXParameter parameter, bool bypassed = false)
	{
		var effect = new Effect { OFXEffect = new OFXEffect(), Bypass = bypassed };
		effect.OFXEffect.Parameters.Add(parameter);
		return effect;
	}

	static Effect Ofx(int value, bool bypassed = false)
	{
		return Ofx(new OFXIntegerParameter { Name = Name, Value = value }, bypassed);
	}

	/// <summary>
	/// The cast throws if the first parameter is not an OFXIntegerParameter, so call this only on
	/// effects built with an integer parameter.
	/// </summary>
	static OFXIntegerParameter Parameter(Effect effect)
	{
		return (OFXIntegerParameter)effect.OFXEffect.Parameters[0];
	}

	// A project of one video track holding one video event at 1500 ms with these effects; the cursor at 0.
	static Vegas Project(params Effect[] effects)
	{
		var evt = new VideoEvent { Start = new Timecode(1500) };
		evt.Effects.AddRange(effects);
		var track = new VideoTrack();
		track.Events.Add(evt);
		var vegas = new Vegas { Project = new Project(), Cursor = new Timecode(0) };
		vegas.Project.Tracks.Add(track);
		return vegas;
	}

	// Runs a script on a fresh key and returns Error, ErrorMessage and Result, or null where nothing was written.
	static string[] Run(int part, Vegas vegas)
	{
		// Passing false means a missing key does not throw, and values left by an earlier test
		// cannot leak into this one.
		Registry.CurrentUser.DeleteSubKeyTree(Key, false);
		if (part == 1)
			new P1::EntryPoint().FromVegas(vegas);
		else
			new P2::EntryPoint().FromVegas(vegas);
		// OpenSubKey gives null when no key exists, and a value that was not written casts to a
		// null string.
		using (var key = Registry.CurrentUser.OpenSubKey(Key))
			return key == null ? null : new[] { (string)key.GetValue("Error"), (string)key.GetValue("ErrorMessage"), (string)key.GetValue("Result") };
	}

	/// <summary>
	/// The match starts without a bypass, so part 1 bypasses it, Result reads "True", and the
	/// cursor moves to the event's start at 1500 ms.
	/// </summary>
	[Fact]
	public void Part1BypassesTheFirstMatchAndMovesTheCursor()
	{
		var effect = Ofx(3);
		var vegas = Project(effect);
		Assert.Equal(new[] { "False", "", "True" }, Run(1, vegas));
		Assert.Equal(0, Parameter(effect).Value);
		Assert.Equal(0, Parameter(effect).Reported);
		Assert.True(effect.Bypass);
		Assert.Equal(1500, vegas.Cursor.ToMilliseconds());
	}

	[Fact]
	public void Part2ClearsTheBypassOfAMatch()
	{
		var effect = Ofx(3, true);
		Assert.Equal(new[] { "False", "", "True" }, Run(2, Project(effect)));
		Assert.Equal(0, Parameter(effect).Value);
		Assert.Equal(0, Parameter(effect).Reported);
		Assert.False(effect.Bypass);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void AnErrorIsWrittenAndNotThrown(int part)
	{
		var vegas = Project(Ofx(3));
		vegas.Cursor = null;
		// A null cursor makes the script fail; the expected ErrorMessage is the text of the
		// NullReferenceException that calling a member on null raises.
		var message = Record.Exception(() => vegas.Cursor.ToMilliseconds()).Message;
		Assert.Equal(new[] { "True", message, "False" }, Run(part, vegas));
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void WhatIsNotAMatchIsPassedOverAndNothingIsWritten(int part)
	{
		var plain = new Effect();
		var zero = Ofx(0);
		var otherName = Ofx(new OFXIntegerParameter { Name = "other", Value = 3 });
		var notInteger = Ofx(new OFXParameter { Name = Name });
		var vegas = Project(plain, zero, otherName, notInteger);
		var audio = new Track();
		var hidden = new VideoEvent();
		var onAudio = Ofx(3);
		hidden.Effects.Add(onAudio);
		audio.Events.Add(hidden);
		// Inserting at 0 makes the audio track come first; the matching effect on its video event
		// must keep the value 3.
		vegas.Project.Tracks.Insert(0, audio);
		// This plain TrackEvent, placed ahead of the video event, has no effects and must be
		// passed over.
		vegas.Project.Tracks[1].Events.Insert(0, new TrackEvent());
		Assert.Null(Run(part, vegas));
		Assert.Equal(3, Parameter(onAudio).Value);
		// A value of 0 is not a match, so ParameterChanged is never called and Reported stays
		// null.
		Assert.Null(Parameter(zero).Reported);
		Assert.False(plain.Bypass || zero.Bypass || otherName.Bypass || notInteger.Bypass);
	}

	[Fact]
	public void Part1StopsAtTheFirstMatchAndLeavesABypassedMatchBypassed()
	{
		var first = Ofx(3, true);
		var second = Ofx(4);
		var vegas = Project(first, second);
		// The first match was already bypassed, so Result is "False", the cursor stays at 0, and
		// the second match is left untouched.
		Assert.Equal(new[] { "False", "", "False" }, Run(1, vegas));
		Assert.Equal(0, Parameter(first).Value);
		Assert.True(first.Bypass);
		Assert.Equal(4, Parameter(second).Value);
		Assert.False(second.Bypass);
		Assert.Equal(0, vegas.Cursor.ToMilliseconds());
	}

	[Fact]
	public void Part2HandlesEveryMatchAndTheLastOutcomeStands()
	{
		var first = Ofx(3, true);
		var second = Ofx(4);
		// Both values go to 0 and both bypasses end up clear; Result comes from the second match,
		// whose bypass was already clear, so it reads "False".
		Assert.Equal(new[] { "False", "", "False" }, Run(2, Project(first, second)));
		Assert.Equal(0, Parameter(first).Value);
		Assert.Equal(0, Parameter(second).Value);
		Assert.False(first.Bypass || second.Bypass);
	}
}
