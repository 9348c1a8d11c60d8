// Stand-in for the video editor's scripting API: only the members that the scripts call.
// It holds a project and no more.
using System.Collections.Generic;

namespace Sony.Vegas
{
	public class Vegas
	{
		public Project Project { get; set; }
		public Timecode Cursor { get; set; }
	}

	public class Timecode
	{
		private readonly double _ms;

		public Timecode(double ms)
		{
			_ms = ms;
		}

		public double ToMilliseconds()
		{
			return _ms;
		}
	}

	public class Project
	{
		public List<Track> Tracks { get; } = new List<Track>();
	}

	public class Track
	{
		public List<TrackEvent> Events { get; } = new List<TrackEvent>();

		public bool IsVideo()
		{
			return this is VideoTrack;
		}
	}

	public class VideoTrack : Track
	{
	}

	public class TrackEvent
	{
		public Timecode Start { get; set; }

		public bool IsVideo()
		{
			return this is VideoEvent;
		}
	}

	public class VideoEvent : TrackEvent
	{
		public List<Effect> Effects { get; } = new List<Effect>();
	}

	public class Effect
	{
		public OFXEffect OFXEffect { get; set; }
		public bool Bypass { get; set; }

		public bool IsOFX
		{
			get { return OFXEffect != null; }
		}
	}

	public class OFXEffect
	{
		public List<OFXParameter> Parameters { get; } = new List<OFXParameter>();

		public OFXParameter FindParameterByName(string name)
		{
			return Parameters.Find(p => p.Name == name);
		}
	}

	public class OFXParameter
	{
		public string Name { get; set; }
	}

	public class OFXIntegerParameter : OFXParameter
	{
		public int Value { get; set; }

		// The value that the last reported change carried; null until a change is reported.
		public int? Reported { get; private set; }

		public void ParameterChanged()
		{
			Reported = Value;
		}
	}
}
