/*
 * Holds one player's profile. Instrument, difficulty and a bit-flag modifier set are plain fields,
 * and the per-player options are settings registered under a section named from the profile ID.
 * ToggleModifier asks GetIllegalModifiers, which picks the guitar or drum conflict table by
 * controller type, which modifiers clash with the one being toggled, and clears them.
 * WriteBinaryRemote and ReadBinaryRemote exchange the profile in one fixed field order and width.
 */
using System;
using System.IO;
using System.Linq;

namespace StrikeCore
{
	public class BasePlayerProfile
	{
		
		/// <summary>
		/// The constructor starts these as guitar, expert and no modifier, and only the remote
		/// binary methods carry them.
		/// </summary>
		public Instrument instrument;
		public Difficulty difficulty;
		public Modifier noteModifier;
		
		public SectionKey Section { get; set; }

		public StringGameSetting playerName;

		public GameSetting noteSpeed;

		public GameSetting tilt;

		public GameSetting leftyFlip;


		public GameSetting gamepadMode;

		public GameSetting isBot;


		public GameSetting displayName;

		public GameSetting highwayIndex;

		public GameSetting controllerType;

		public GameSetting highwayLength;


		public GameSetting drumDynamicsHidden;

		public StringGameSetting highwayName;

		public GameSetting squareTomNotes;

		public GameSetting altTaps;

		public GameSetting isAccuracyDisplay;

		public GameSetting colorIndex;

		public StringGameSetting colorProfileName;

		public ColorSettings colorSettings = new ColorSettings();

		public bool isGuestProfile;
		public bool isRemotePlayer;
		
		//Used by remote players
		public bool selectedInstrumentForSession;


		public BasePlayerProfile(int profileID, int highwayCount, int colorProfileCount, string settingsFile)
		{
			instrument = Instrument.Guitar;
			difficulty = Difficulty.Expert;
			noteModifier = Modifier.None;

			string sectionName = String.Format("profile{0}", profileID);
			Section = new SectionKey(settingsFile, sectionName);

			playerName = new StringGameSetting(Section, "player_name", "Guest");

			// The controller properties below test this value for 0, 1, 2 and 3.
			controllerType = new GameSetting(Section, "controller_type", 0, 0, 3, 1);

			noteSpeed = new GameSetting(Section, "note_speed", 7, 1, 100, 1);

			tilt = new GameSetting(Section, "tilt_activation", true);

			leftyFlip = new GameSetting(Section, "lefty_flip", false);


			gamepadMode = new GameSetting(Section, "gamepad_mode", false);

			isBot = new GameSetting(Section, "is_bot", false);


			displayName = new GameSetting(Section, "show_displayname", false);

			// Do not save highway index for every profile, because different players 
			// on the same stage will interfere and share indexes where it's not appropriate.
			highwayIndex = new GameSetting(Settings.NoSection, $"highway_index_{profileID}", 0, -1, highwayCount - 1, 1);

			highwayLength = new GameSetting(Section, "highway_length", 100, 20, 1000, 10);


			highwayName = new StringGameSetting(Section, "highway_name", "default");

			// Like the highway index, this is kept per profile ID outside the profile section.
			colorIndex = new GameSetting(Settings.NoSection, $"color_profile_index_{profileID}", 0, 0, colorProfileCount - 1, 1);

			drumDynamicsHidden = new GameSetting(Section, "drum_dynamics_hidden", false);

			colorProfileName = new StringGameSetting(Section, "color_profile_name", "DefaultColors");

			squareTomNotes = new GameSetting(Section, "square_tom_notes", false);

			altTaps = new GameSetting(Section, "alt_taps", false);


			isAccuracyDisplay = new GameSetting(Section, "show_accuracy_display", false);
		}

		/// <summary>
		/// A drums instrument is never in gamepad mode, whatever gamepadMode holds.
		/// </summary>
		public bool IsGamepadMode() { return !IsDrumsInstrument && gamepadMode.GetBoolValue; }

		/// <summary>
		/// If the modifier was off, its conflicts are cleared and XOR then sets it. If it was on,
		/// it goes off because each branch of the tables below includes the tested modifier in its
		/// own illegal set. Example on guitar: AllStrums on, toggle AllHOPOs; AllStrums is cleared,
		/// AllHOPOs is set.
		/// </summary>
		public void ToggleModifier(Modifier modifier)
		{
			if(modifier == Modifier.None)
			{
				noteModifier = Modifier.None;
			}
			else
			{
				if (noteModifier == Modifier.None)
				{
					// None is swapped for Unknown before the bit operations, and a zero result is
					// mapped back to None at the end.
					noteModifier = Modifier.Unknown;
				}

				var wasOn = HasModifier(modifier);
				var unset = GetIllegalModifiers(modifier);
				noteModifier &= ~unset;
				if (!wasOn)
				{
					noteModifier ^= modifier;
				}

				if(noteModifier == 0)
				{
					noteModifier = Modifier.None;
				}
			}
		}

		/// <summary>
		/// Every bit of the mask must be set, so a combined mask is true only when all its parts
		/// are on.
		/// </summary>
		public bool HasModifier(Modifier modifier)
		{
			return (noteModifier & modifier) == modifier;
		}

		//Returns true if the current profile has a Mod-chart specific Modifier enabled
		public bool HasModChartModifier
		{
			get { return HasModifier(Modifier.LightsOut) || HasModifier(Modifier.ModFull) ||
				    HasModifier(Modifier.ModLite) || HasModifier(Modifier.ModPrep); }
		}

		public bool IsDrumsInstrument
		{
			get { return instrument == Instrument.Drums || instrument == Instrument.ProDrums; }
		}

		public bool IsStandardGuitarController {
			get { return controllerType.CurrentValue == 0; }
		}

		public bool IsGHLController {
			get { return controllerType.CurrentValue == 1; }
		}

		public bool IsStandardDrumsController {
			get { return controllerType.CurrentValue == 2; }
		}

		public bool IsFiveLaneDrumsController {
			get { return controllerType.CurrentValue == 3; }
		}

		public bool IsAnyDrumsController {
			get { return controllerType.CurrentValue == 2 || controllerType.CurrentValue == 3; }
		}

		public bool IsAnyGuitarController {
			get { return controllerType.CurrentValue == 0 || controllerType.CurrentValue == 1; }
		}

		/// <summary>
		/// The table follows the controller type, not the instrument field, so a drums instrument
		/// on a guitar controller uses the guitar table.
		/// </summary>
		public Modifier GetIllegalModifiers(Modifier modifier)
		{
			if (IsAnyDrumsController) {
				return DrumIllegalModifiers(modifier);
			} else {
				return GuitarIllegalModifiers(modifier);
			}
		}


		/// <summary>
		/// The first branch whose mask matches any bit of the modifier decides the result, so a
		/// value with several flags gets only the conflicts of the earliest listed one. A modifier
		/// with no branch gets Modifier.Unknown.
		/// </summary>
		private static Modifier GuitarIllegalModifiers(Modifier modifier)
		{
			if ((modifier & Modifier.AllStrums) > 0)
			{
				return	Modifier.AllStrums	| Modifier.AllHOPOs		| 
						Modifier.AllTaps	| Modifier.AllOpens		| 
						Modifier.HOPOsToTaps| Modifier.StrumlessHopos	| 
						Modifier.NoFretGhosting;
			}

			if ((modifier & (Modifier.AllHOPOs | Modifier.AllTaps | Modifier.HOPOsToTaps)) > 0)
			{
				return	Modifier.AllStrums	| Modifier.AllHOPOs		| 
						Modifier.AllTaps	| Modifier.AllOpens		| Modifier.HOPOsToTaps;
			}
			
			if ((modifier & Modifier.AllOpens) > 0)
			{
				return	Modifier.AllStrums		| Modifier.AllHOPOs		| 
						Modifier.AllTaps		| Modifier.AllOpens		|
						Modifier.MirrorMode		| Modifier.Shuffle		|
						Modifier.HOPOsToTaps	| Modifier.AutoStrum		|
						Modifier.StrumlessHopos | Modifier.DoubleNotes	|
						Modifier.NoFretGhosting;
			}

			if ((modifier & Modifier.MirrorMode) > 0)
			{
				return Modifier.AllOpens |
				       Modifier.MirrorMode;
			}

			if ((modifier & Modifier.Shuffle) > 0)
			{
				return Modifier.AllOpens |
				       Modifier.Shuffle;
			}

			if ((modifier & (Modifier.PrecisionMode | Modifier.DrunkMode)) > 0)
			{
				return Modifier.PrecisionMode |
				       Modifier.DrunkMode;
			}

			if ((modifier & Modifier.AutoStrum) > 0)
			{
				return Modifier.AllOpens |
				       Modifier.AutoStrum;
			}

			// Lights out, the mod-chart modifiers and brutal mode exclude one another.
			if ((modifier & (Modifier.LightsOut | Modifier.ModFull | Modifier.ModLite | Modifier.ModPrep | Modifier.BrutalMode)) > 0)
			{
				return	Modifier.LightsOut	| Modifier.ModFull	|
						Modifier.ModLite	| Modifier.ModPrep	|
						Modifier.BrutalMode;
			}

			if ((modifier & Modifier.StrumlessHopos) > 0)
			{
				return	Modifier.AllStrums		| Modifier.AllOpens | 
						Modifier.StrumlessHopos;
			}

			if ((modifier & Modifier.NoFretGhosting) > 0)
			{
				return	Modifier.AllStrums		| Modifier.AllOpens |
						Modifier.NoFretGhosting;
			}

			if ((modifier & Modifier.DroplessSustains) > 0)
			{
				return Modifier.DroplessSustains;
			}

			if ((modifier & Modifier.DoubleNotes) > 0)
			{
				return Modifier.DoubleNotes;
			}

			return Modifier.Unknown;
		}

		/// <summary>
		/// Uses the same first-match rule as the guitar table, and as a public static method it can
		/// be called without a profile.
		/// </summary>
		public static Modifier DrumIllegalModifiers(Modifier modifier)
		{
			if ((modifier & Modifier.AllHOPOs) != 0)
			{
				return Modifier.AllStrums | Modifier.AllHOPOs | Modifier.AllTaps;
			}
			
			if ((modifier & Modifier.AllTaps) != 0)
			{
				return Modifier.AllHOPOs | Modifier.AllTaps |
					   Modifier.MirrorMode | Modifier.Shuffle;
			}

			// Only the mirror or shuffle bits actually passed come back with AllTaps, so on drums
			// MirrorMode and Shuffle do not exclude each other.
			if ((modifier & (Modifier.MirrorMode | Modifier.Shuffle)) != 0)
			{
				return	Modifier.AllTaps |
						(modifier & (Modifier.MirrorMode | Modifier.Shuffle));
			}


			// Tested before the general group below, so ModFull and ModLite also clear MirrorMode
			// and Shuffle, while LightsOut, ModPrep and BrutalMode reach the later branch and do
			// not.
			if ((modifier & (Modifier.ModFull | Modifier.ModLite)) != 0)
			{
				return	Modifier.MirrorMode | Modifier.Shuffle |
						Modifier.ModFull | Modifier.ModLite | Modifier.BrutalMode;
			}
			

			if ((modifier & (Modifier.PrecisionMode | Modifier.DrunkMode)) != 0)
			{
				return Modifier.PrecisionMode | Modifier.DrunkMode;
			}
			
			if ((modifier & (Modifier.LightsOut | Modifier.ModFull | Modifier.ModLite | Modifier.ModPrep | Modifier.BrutalMode)) > 0)
			{
				return	Modifier.LightsOut	| Modifier.ModFull	|
						Modifier.ModLite	| Modifier.ModPrep	|
						Modifier.BrutalMode;
			}


			if ((modifier & Modifier.AllStrums) > 0)
			{
				return Modifier.AllStrums;
			}

			if ((modifier & Modifier.AllOpens) > 0)
			{
				return Modifier.AllOpens;
			}

			return Modifier.Unknown;
		}
		
		/// <summary>
		/// The modifier is written as Int32, instrument and difficulty as sbyte, note speed and
		/// controller type as one byte, highway length as Int16 and each flag as one bool byte. The
		/// casts keep only the low bits, so a note speed of 300 would go out as 44.
		/// </summary>
		public void WriteBinaryRemote(BinaryWriter writer)
		{
			writer.Write((int)noteModifier);
			writer.Write((sbyte)instrument);
			writer.Write((sbyte)difficulty);
			playerName.WriteBinary(writer);
			writer.Write((byte)noteSpeed.CurrentValue);
			writer.Write(leftyFlip.GetBoolValue);
			writer.Write((byte)controllerType.CurrentValue);
			writer.Write(gamepadMode.GetBoolValue);
			writer.Write((Int16)highwayLength.CurrentValue);
			writer.Write(drumDynamicsHidden.GetBoolValue);
			writer.Write(altTaps.GetBoolValue);
			writer.Write(squareTomNotes.GetBoolValue);
			writer.Write(selectedInstrumentForSession);
			highwayName.WriteBinary(writer);
			colorSettings.WriteBinaryRemote(writer);
		}
		
		/// <summary>
		/// The reads must match WriteBinaryRemote in order and width, or every later field is read
		/// from the wrong bytes. Bools are stored back into the settings as 1 or 0.
		/// </summary>
		public void ReadBinaryRemote(BinaryReader reader)
		{
			noteModifier = (Modifier)reader.ReadInt32();
			instrument = (Instrument)reader.ReadSByte();
			difficulty = (Difficulty)reader.ReadSByte();
			playerName.ReadBinary(reader);
			noteSpeed.CurrentValue = reader.ReadByte();
			leftyFlip.CurrentValue = reader.ReadBoolean() ? 1 : 0;
			controllerType.CurrentValue = reader.ReadByte();
			gamepadMode.CurrentValue = reader.ReadBoolean() ? 1 : 0;
			highwayLength.CurrentValue = reader.ReadInt16();
			drumDynamicsHidden.CurrentValue = reader.ReadBoolean() ? 1 : 0;
			altTaps.CurrentValue = reader.ReadBoolean() ? 1 : 0;
			squareTomNotes.CurrentValue = reader.ReadBoolean() ? 1 : 0;
			selectedInstrumentForSession = reader.ReadBoolean();
			highwayName.ReadBinary(reader);
			if(colorSettings != null)
			{
				// Color settings are set up with an empty string the first time, before remote
				// data is read into them.
				if(!colorSettings.isInitialized)
				{
					colorSettings.SetupSettings(String.Empty);
				}
				colorSettings.ReadBinaryRemote(reader);
			}
		}
		
	}
}
