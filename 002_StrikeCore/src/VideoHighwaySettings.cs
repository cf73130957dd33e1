/*
 * Describes one highway choice and, for video highways, a group of playback settings. Those
 * settings are null until InitHighwaySettings runs. It registers a highway section in the given
 * file and creates every setting under it, so each call builds a fresh set bound to that file.
 */
using StrikeCore;

public class HighwayData
{
	public bool isResource;
	public string name;
	public string path;
	public bool isVideoHighway;
	public VideoHighwaySettings videoHighwaySettings;
}

public class VideoHighwaySettings
{
	public GameSetting highwayScrollingEnabled;
	public GameSetting scalePlaybackSpeedWithNoteSpeed;
	public GameSetting scaleFullHighwayLength;
	public GameSetting mirroredRepeat;

	public FloatGameSetting playbackSpeed;
	public FloatGameSetting highwayTransparency;

	public ColorGameSetting color;

	public void InitHighwaySettings(string filename)
	{
		var section = Settings.RegisterSection(filename, "highway");
		highwayScrollingEnabled = new GameSetting(section, "scrolling_enabled", true);
		scalePlaybackSpeedWithNoteSpeed = new GameSetting(section, "scale_playback_with_note_speed", false);
		mirroredRepeat = new GameSetting(section, "mirrored_repeat", false);
		scaleFullHighwayLength = new GameSetting(section, "scale_full_highway_length", false);
		playbackSpeed = new FloatGameSetting(section, "playback_speed", 1.0f, 0.1f, 100f, 0.1f);
		highwayTransparency = new FloatGameSetting(section, "transparency", 1.0f, 0, 1f, 0.1f);
		color = new ColorGameSetting(section, "color", new HexColor(1f, 1f, 1f));
	}
}
