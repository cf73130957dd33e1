/*
 * Holds the color settings for the six-fret guitar, the five-lane guitar, the drums and shared
 * effects (star power, hit flames, combo display) as ColorGameSetting fields. Each field is bound
 * to a string key in one of four sections of a settings file. SetupSettings must run first: it
 * registers the sections and assigns every field a new ColorGameSetting with a default color,
 * because the fields start out null. WriteBinaryRemote and ReadBinaryRemote then move the values
 * through a binary stream in one fixed sequence. The stream carries no names, so a value is
 * matched to its setting only by its position.
 */
using System.IO;

namespace StrikeCore {
    /// <summary>
    /// One instance owns all of these settings objects. The class has no constructor logic, so a
    /// fresh instance has only null fields and a false isInitialized until SetupSettings is called.
    /// </summary>
    public class ColorSettings {
        /// <summary>
        /// Six-fret guitar colors, all registered in the "sixfret" section with keys prefixed
        /// "sf_". They cover black and white lanes, each split into left, middle and right, plus
        /// open notes, tap variants, sustains, striker bases and one HOPO color. This is the first
        /// block that both binary methods write and read.
        /// </summary>
        public ColorGameSetting sixFretGuitarNoteBlackLeft, sixFretGuitarNoteBlackMiddle, sixFretGuitarNoteBlackRight,
            sixFretGuitarNoteWhiteLeft, sixFretGuitarNoteWhiteMiddle, sixFretGuitarNoteWhiteRight, sixFretGuitarNoteOpen,
            sixFretGuitarNoteSpPhrase, sixFretGuitarNoteSpPhraseActive, sixFretGuitarNoteSpActive,
            sixFretGuitarNoteTapBlackLeft, sixFretGuitarNoteTapBlackMiddle, sixFretGuitarNoteTapBlackRight,
            sixFretGuitarNoteTapWhiteLeft, sixFretGuitarNoteTapWhiteMiddle, sixFretGuitarNoteTapWhiteRight, sixFretGuitarNoteTapOpen,
            sixFretGuitarSustainLeft, sixFretGuitarSustainMiddle, sixFretGuitarSustainRight, sixFretGuitarSustainOpen,
            sixFretGuitarSustainSpPhrase, sixFretGuitarSustainSpPhraseActive, sixFretGuitarSustainSpActive,
            sixFretGuitarStrikerBaseBlackLeft, sixFretGuitarStrikerBaseBlackMiddle, sixFretGuitarStrikerBaseBlackRight,
            sixFretGuitarStrikerBaseWhiteLeft, sixFretGuitarStrikerBaseWhiteMiddle, sixFretGuitarStrikerBaseWhiteRight,
            sixFretGuitarNoteHOPO;
    
        /// <summary>
        /// Five-lane guitar colors in the "guitar" section, grouped as note bodies, note animation
        /// layers, sustains and four striker parts. Open-note variants exist for notes, animations,
        /// sustains and the striker head light, but not for the striker cover, head cover or base.
        /// </summary>
        public ColorGameSetting guitarNoteGreen, guitarNoteRed, guitarNoteYellow, guitarNoteBlue, guitarNoteOrange, guitarNoteOpen, guitarNoteSpPhrase, guitarNoteSpPhraseActive, guitarNoteSpActive,
        guitarNoteAnimGreen, guitarNoteAnimRed, guitarNoteAnimYellow, guitarNoteAnimBlue, guitarNoteAnimOrange, guitarNoteAnimOpen, guitarNoteAnimSpPhrase, guitarNoteAnimSpPhraseActive, guitarNoteAnimSpActive,
        guitarSustainGreen, guitarSustainRed, guitarSustainYellow, guitarSustainBlue, guitarSustainOrange, guitarSustainOpen, guitarSustainSpPhrase, guitarSustainSpPhraseActive, guitarSustainSpActive,
        guitarStrikerCoverGreen, guitarStrikerCoverRed, guitarStrikerCoverYellow, guitarStrikerCoverBlue, guitarStrikerCoverOrange,
        guitarStrikerHeadCoverGreen, guitarStrikerHeadCoverRed, guitarStrikerHeadCoverYellow, guitarStrikerHeadCoverBlue, guitarStrikerHeadCoverOrange,
        guitarStrikerHeadLightGreen, guitarStrikerHeadLightRed, guitarStrikerHeadLightYellow, guitarStrikerHeadLightBlue, guitarStrikerHeadLightOrange, guitarStrikerHeadLightOpen,
        guitarStrikerBaseGreen, guitarStrikerBaseRed, guitarStrikerBaseYellow, guitarStrikerBaseBlue, guitarStrikerBaseOrange;

        /// <summary>
        /// Drum colors in the "drums" section: tom and cymbal notes and their animation layers for
        /// four pads, kick notes with their own star-power variants, and striker parts. The kick
        /// overlay field spells its prefix "drums" rather than "drum"; its key and stream position
        /// are set in SetupSettings and the binary methods.
        /// </summary>
        public ColorGameSetting drumNoteTomRed, drumNoteTomYellow, drumNoteTomBlue, drumNoteTomGreen, drumNoteTomSpPhrase, drumNoteTomSpPhraseActive, drumNoteTomSpActive,
        drumNoteCymRed, drumNoteCymYellow, drumNoteCymBlue, drumNoteCymGreen, drumNoteCymSpPhrase, drumNoteCymSpPhraseActive, drumNoteCymSpActive,
        drumNoteKick, drumNoteKickSpPhrase, drumNoteKickSpPhraseActive, drumNoteKickSpActive,
        drumNoteAnimTomRed, drumNoteAnimTomYellow, drumNoteAnimTomBlue, drumNoteAnimTomGreen, drumNoteAnimTomSpPhrase, drumNoteAnimTomSpPhraseActive, drumNoteAnimTomSpActive,
        drumNoteAnimCymRed, drumNoteAnimCymYellow, drumNoteAnimCymBlue, drumNoteAnimCymGreen, drumNoteAnimCymSpPhrase, drumNoteAnimCymSpPhraseActive, drumNoteAnimCymSpActive,
        drumNoteAnimKick, drumNoteAnimKickSpPhrase, drumNoteAnimKickSpPhraseActive, drumsNoteKickOverlaySpPhrase, drumNoteAnimKickSpActive,
        drumStrikerCoverRed, drumStrikerCoverYellow, drumStrikerCoverBlue, drumStrikerCoverGreen,
        drumStrikerHeadCoverRed, drumStrikerHeadCoverYellow, drumStrikerHeadCoverBlue, drumStrikerHeadCoverGreen,
        drumStrikerHeadLightRed, drumStrikerHeadLightYellow, drumStrikerHeadLightBlue, drumStrikerHeadLightGreen, drumStrikerHeadLightKick,
        drumStrikerBaseRed, drumStrikerBaseYellow, drumStrikerBaseBlue, drumStrikerBaseGreen;
        
        /// <summary>
        /// Shared star-power colors in the "other" section, for the general star-power state and
        /// the activation animation.
        /// </summary>
        public ColorGameSetting generalSp, generalSpActive, spActivationAnimationFlash, spActivationAnimation;
        /// <summary>
        /// Colors for the star-power bar, registered in the "other" section with keys such as
        /// "sp_bar_color".
        /// </summary>
        public ColorGameSetting spBarColor, spBarElec, spBarArrow;
        /// <summary>
        /// Hit and hold effect colors at the strikers. Flames and particles each have a separate
        /// star-power-active variant, and flames also have separate open and kick variants.
        /// </summary>
        public ColorGameSetting strikerHitFlameOpen, strikerHitFlameKick, strikerHitFlame, strikerHitFlameSpActive, strikerHitParticle, strikerHitParticleSpActive, strikerHoldSpark, strikerHoldSparkSpActive;
        /// <summary>
        /// Combo display colors, one per combo step plus a star-power state. Glow variants exist
        /// only for steps two to four and for star power, so comboOne has no glow counterpart.
        /// </summary>
        public ColorGameSetting comboOne, comboTwo, comboThree, comboFour, comboSpActive, comboTwoGlow, comboThreeGlow, comboFourGlow, comboSpActiveGlow;
        /// <summary>
        /// Set to true by SetupSettings and not read anywhere in this class; the binary methods do
        /// not check it before they touch the fields.
        /// </summary>
        public bool isInitialized;

        #region Settings

        /// <summary>
        /// Registers four sections in the file named by fileName, then builds every color setting
        /// from a section key, a string key and a default from DefaultColors. Nothing here reads
        /// the file directly; any loading or saving goes through Settings and ColorGameSetting. A
        /// second call assigns new ColorGameSetting objects to every field, so references to the
        /// earlier objects held elsewhere stop matching these fields.
        /// </summary>
        public void SetupSettings(string fileName) {
            // Each section key is obtained once and shared by all settings of its group. Calling
            // RegisterSection for "sixfret" last does not change the order of the binary stream,
            // which is fixed by the write and read methods.
            SectionKey guitarSection = Settings.RegisterSection(fileName, "guitar");
            SectionKey drumsSection = Settings.RegisterSection(fileName, "drums");
            SectionKey otherSection = Settings.RegisterSection(fileName, "other");
            SectionKey sixFretSection = Settings.RegisterSection(fileName, "sixfret");
            
            // The flag is set before any field is assigned, so it turns true as soon as the four
            // sections are registered.
            isInitialized = true;
            // Black lanes default to black and white lanes to white, so each six-fret lane starts
            // in the color of its own group.
            sixFretGuitarNoteBlackLeft = new ColorGameSetting(sixFretSection, "sf_note_black_left", DefaultColors.BLACK);
            sixFretGuitarNoteBlackMiddle = new ColorGameSetting(sixFretSection, "sf_note_black_mid", DefaultColors.BLACK);
            sixFretGuitarNoteBlackRight = new ColorGameSetting(sixFretSection, "sf_note_black_right", DefaultColors.BLACK);
            sixFretGuitarNoteWhiteLeft = new ColorGameSetting(sixFretSection, "sf_note_white_left", DefaultColors.WHITE);
            sixFretGuitarNoteWhiteMiddle = new ColorGameSetting(sixFretSection, "sf_note_white_mid", DefaultColors.WHITE);
            sixFretGuitarNoteWhiteRight = new ColorGameSetting(sixFretSection, "sf_note_white_right", DefaultColors.WHITE);
            // The six-fret open note defaults to white, while the five-lane guitar open note later
            // defaults to purple.
            sixFretGuitarNoteOpen = new ColorGameSetting(sixFretSection, "sf_note_open", DefaultColors.WHITE);
            // All three six-fret star-power note states start from the same DefaultColors.SP value
            // and are kept apart only by their keys.
            sixFretGuitarNoteSpPhrase = new ColorGameSetting(sixFretSection, "sf_note_sp_phrase", DefaultColors.SP);
            sixFretGuitarNoteSpPhraseActive = new ColorGameSetting(sixFretSection, "sf_note_sp_phrase_active", DefaultColors.SP);
            sixFretGuitarNoteSpActive = new ColorGameSetting(sixFretSection, "sf_note_sp_active", DefaultColors.SP);
            
            // Every six-fret tap variant, open included, starts as purple no matter which lane it
            // belongs to.
            sixFretGuitarNoteTapBlackLeft = new ColorGameSetting(sixFretSection, "sf_note_tap_black_left", DefaultColors.PURPLE);
            sixFretGuitarNoteTapBlackMiddle = new ColorGameSetting(sixFretSection, "sf_note_tap_black_mid", DefaultColors.PURPLE);
            sixFretGuitarNoteTapBlackRight = new ColorGameSetting(sixFretSection, "sf_note_tap_black_right", DefaultColors.PURPLE);
            sixFretGuitarNoteTapWhiteLeft = new ColorGameSetting(sixFretSection, "sf_note_tap_white_left", DefaultColors.PURPLE);
            sixFretGuitarNoteTapWhiteMiddle = new ColorGameSetting(sixFretSection, "sf_note_tap_white_mid", DefaultColors.PURPLE);
            sixFretGuitarNoteTapWhiteRight = new ColorGameSetting(sixFretSection, "sf_note_tap_white_right", DefaultColors.PURPLE);
            sixFretGuitarNoteTapOpen = new ColorGameSetting(sixFretSection, "sf_note_tap_open", DefaultColors.PURPLE);


            // Six-fret sustains have left, middle and right colors but no black or white split.
            // All four lane sustains start as white, and the three star-power sustain states start
            // as SP.
            sixFretGuitarSustainLeft = new ColorGameSetting(sixFretSection, "sf_sustain_left", DefaultColors.WHITE);
            sixFretGuitarSustainMiddle = new ColorGameSetting(sixFretSection, "sf_sustain_mid", DefaultColors.WHITE);
            sixFretGuitarSustainRight = new ColorGameSetting(sixFretSection, "sf_sustain_right", DefaultColors.WHITE);
            sixFretGuitarSustainOpen = new ColorGameSetting(sixFretSection, "sf_sustain_open", DefaultColors.WHITE);
            sixFretGuitarSustainSpPhrase = new ColorGameSetting(sixFretSection, "sf_sustain_sp_phrase", DefaultColors.SP);
            sixFretGuitarSustainSpPhraseActive = new ColorGameSetting(sixFretSection, "sf_sustain_sp_phrase_active", DefaultColors.SP);
            sixFretGuitarSustainSpActive = new ColorGameSetting(sixFretSection, "sf_sustain_sp_active", DefaultColors.SP);

            // Striker bases follow the note split: black lanes default to black and white lanes to
            // white.
            sixFretGuitarStrikerBaseBlackLeft = new ColorGameSetting(sixFretSection, "sf_striker_base_black_left", DefaultColors.BLACK);
            sixFretGuitarStrikerBaseBlackMiddle = new ColorGameSetting(sixFretSection, "sf_striker_base_black_mid", DefaultColors.BLACK);
            sixFretGuitarStrikerBaseBlackRight = new ColorGameSetting(sixFretSection, "sf_striker_base_black_right", DefaultColors.BLACK);
            sixFretGuitarStrikerBaseWhiteLeft = new ColorGameSetting(sixFretSection, "sf_striker_base_white_left", DefaultColors.WHITE);
            sixFretGuitarStrikerBaseWhiteMiddle = new ColorGameSetting(sixFretSection, "sf_striker_base_white_mid", DefaultColors.WHITE);
            sixFretGuitarStrikerBaseWhiteRight = new ColorGameSetting(sixFretSection, "sf_striker_base_white_right", DefaultColors.WHITE);

            // The HOPO color defaults to the same SP value as the star-power note states.
            sixFretGuitarNoteHOPO = new ColorGameSetting(sixFretSection, "sf_note_hopo", DefaultColors.SP);


            // Five-lane guitar note bodies. Green through orange use their own named defaults, and
            // the open note uses purple.
            guitarNoteGreen = new ColorGameSetting(guitarSection, "note_green", DefaultColors.GREEN);
            guitarNoteRed = new ColorGameSetting(guitarSection, "note_red", DefaultColors.RED);
            guitarNoteYellow = new ColorGameSetting(guitarSection, "note_yellow", DefaultColors.YELLOW);
            guitarNoteBlue = new ColorGameSetting(guitarSection, "note_blue", DefaultColors.BLUE);
            guitarNoteOrange = new ColorGameSetting(guitarSection, "note_orange", DefaultColors.ORANGE);
            // Purple here matches the default of strikerHitFlameOpen further down, so open notes
            // and open hit flames start out alike.
            guitarNoteOpen = new ColorGameSetting(guitarSection, "note_open", DefaultColors.PURPLE);
            guitarNoteSpPhrase = new ColorGameSetting(guitarSection, "note_sp_phrase", DefaultColors.SP);
            guitarNoteSpPhraseActive = new ColorGameSetting(guitarSection, "note_sp_phrase_active", DefaultColors.SP);
            guitarNoteSpActive = new ColorGameSetting(guitarSection, "note_sp_active", DefaultColors.SP);

            // The animation layer has a separate default per lane, with an _ANIM suffix. The open
            // animation uses plain white instead.
            guitarNoteAnimGreen = new ColorGameSetting(guitarSection, "note_anim_green", DefaultColors.GREEN_ANIM);
            guitarNoteAnimRed = new ColorGameSetting(guitarSection, "note_anim_red", DefaultColors.RED_ANIM);
            guitarNoteAnimYellow = new ColorGameSetting(guitarSection, "note_anim_yellow", DefaultColors.YELLOW_ANIM);
            guitarNoteAnimBlue = new ColorGameSetting(guitarSection, "note_anim_blue", DefaultColors.BLUE_ANIM);
            guitarNoteAnimOrange = new ColorGameSetting(guitarSection, "note_anim_orange", DefaultColors.ORANGE_ANIM);
            guitarNoteAnimOpen = new ColorGameSetting(guitarSection, "note_anim_open", DefaultColors.WHITE);
            guitarNoteAnimSpPhrase = new ColorGameSetting(guitarSection, "note_anim_sp_phrase", DefaultColors.SP_ANIM);
            // The phrase-active animation defaults to SP_ALT, while the plain phrase and active
            // animations both use SP_ANIM. The tom and cymbal animation blocks below repeat this
            // pattern.
            guitarNoteAnimSpPhraseActive = new ColorGameSetting(guitarSection, "note_anim_sp_phrase_active", DefaultColors.SP_ALT);
            guitarNoteAnimSpActive = new ColorGameSetting(guitarSection, "note_anim_sp_active", DefaultColors.SP_ANIM);

            // sustain.
            guitarSustainGreen = new ColorGameSetting(guitarSection, "sustain_green", DefaultColors.GREEN_SUSTAIN);
            // Sustains use defaults with a _SUSTAIN suffix, including a separate OPEN_SUSTAIN, so
            // they can differ from the note body colors. All three star-power sustain states fall
            // back to SP.
            guitarSustainRed = new ColorGameSetting(guitarSection, "sustain_red", DefaultColors.RED_SUSTAIN);
            guitarSustainYellow = new ColorGameSetting(guitarSection, "sustain_yellow", DefaultColors.YELLOW_SUSTAIN);
            guitarSustainBlue = new ColorGameSetting(guitarSection, "sustain_blue", DefaultColors.BLUE_SUSTAIN);
            guitarSustainOrange = new ColorGameSetting(guitarSection, "sustain_orange", DefaultColors.ORANGE_SUSTAIN);
            guitarSustainOpen = new ColorGameSetting(guitarSection, "sustain_open", DefaultColors.OPEN_SUSTAIN);
            guitarSustainSpPhrase = new ColorGameSetting(guitarSection, "sustain_sp_phrase", DefaultColors.SP);
            guitarSustainSpPhraseActive = new ColorGameSetting(guitarSection, "sustain_sp_phrase_active", DefaultColors.SP);
            guitarSustainSpActive = new ColorGameSetting(guitarSection, "sustain_sp_active", DefaultColors.SP);

            // striker.
            guitarStrikerCoverGreen = new ColorGameSetting(guitarSection, "striker_cover_green", DefaultColors.GREEN);
            guitarStrikerCoverRed = new ColorGameSetting(guitarSection, "striker_cover_red", DefaultColors.RED);
            guitarStrikerCoverYellow = new ColorGameSetting(guitarSection, "striker_cover_yellow", DefaultColors.YELLOW);
            guitarStrikerCoverBlue = new ColorGameSetting(guitarSection, "striker_cover_blue", DefaultColors.BLUE);
            guitarStrikerCoverOrange = new ColorGameSetting(guitarSection, "striker_cover_orange", DefaultColors.ORANGE);

            // Striker head covers reuse the same lane defaults as the striker covers above, so the
            // two parts start identical until one is changed.
            guitarStrikerHeadCoverGreen = new ColorGameSetting(guitarSection, "striker_head_cover_green", DefaultColors.GREEN);
            guitarStrikerHeadCoverRed = new ColorGameSetting(guitarSection, "striker_head_cover_red", DefaultColors.RED);
            guitarStrikerHeadCoverYellow = new ColorGameSetting(guitarSection, "striker_head_cover_yellow", DefaultColors.YELLOW);
            guitarStrikerHeadCoverBlue = new ColorGameSetting(guitarSection, "striker_head_cover_blue", DefaultColors.BLUE);
            guitarStrikerHeadCoverOrange = new ColorGameSetting(guitarSection, "striker_head_cover_orange", DefaultColors.ORANGE);

            // Head lights add an open lane, which defaults to OPEN_HEAD_LIGHT. The drums head
            // light for the kick below uses the same default.
            guitarStrikerHeadLightGreen = new ColorGameSetting(guitarSection, "striker_head_light_green", DefaultColors.GREEN);
            guitarStrikerHeadLightRed = new ColorGameSetting(guitarSection, "striker_head_light_red", DefaultColors.RED);
            guitarStrikerHeadLightYellow = new ColorGameSetting(guitarSection, "striker_head_light_yellow", DefaultColors.YELLOW);
            guitarStrikerHeadLightBlue = new ColorGameSetting(guitarSection, "striker_head_light_blue", DefaultColors.BLUE);
            guitarStrikerHeadLightOrange = new ColorGameSetting(guitarSection, "striker_head_light_orange", DefaultColors.ORANGE);
            // This is the only open-lane striker color in the guitar section.
            guitarStrikerHeadLightOpen = new ColorGameSetting(guitarSection, "striker_head_light_open", DefaultColors.OPEN_HEAD_LIGHT);

            // Every five-lane striker base starts as white whatever its lane, unlike the six-fret
            // bases, which follow their lane group.
            guitarStrikerBaseGreen = new ColorGameSetting(guitarSection, "striker_base_green", DefaultColors.WHITE);
            guitarStrikerBaseRed = new ColorGameSetting(guitarSection, "striker_base_red", DefaultColors.WHITE);
            guitarStrikerBaseYellow = new ColorGameSetting(guitarSection, "striker_base_yellow", DefaultColors.WHITE);
            guitarStrikerBaseBlue = new ColorGameSetting(guitarSection, "striker_base_blue", DefaultColors.WHITE);
            guitarStrikerBaseOrange = new ColorGameSetting(guitarSection, "striker_base_orange", DefaultColors.WHITE);

            // drums.
            drumNoteTomGreen = new ColorGameSetting(drumsSection, "tom_green", DefaultColors.GREEN_TOM);
            // Tom defaults carry a _TOM suffix. The assignment order here (green first) differs
            // from the stream order (red first), and that is harmless, because only the two binary
            // methods fix the sequence.
            drumNoteTomRed = new ColorGameSetting(drumsSection, "tom_red", DefaultColors.RED_TOM);
            drumNoteTomYellow = new ColorGameSetting(drumsSection, "tom_yellow", DefaultColors.YELLOW_TOM);
            drumNoteTomBlue = new ColorGameSetting(drumsSection, "tom_blue", DefaultColors.BLUE_TOM);
            // Tom star-power states default to SP, as the guitar ones do. The cymbal star-power
            // states further down use SP_ACTIVE_CYM instead.
            drumNoteTomSpPhrase = new ColorGameSetting(drumsSection, "tom_sp_phrase", DefaultColors.SP);
            drumNoteTomSpPhraseActive = new ColorGameSetting(drumsSection, "tom_sp_phrase_active", DefaultColors.SP);
            drumNoteTomSpActive = new ColorGameSetting(drumsSection, "tom_sp_active", DefaultColors.SP);

            // Tom animation defaults use a _TOM_ANIM suffix. As with the guitar, the phrase-active
            // state defaults to SP_ALT.
            drumNoteAnimTomGreen = new ColorGameSetting(drumsSection, "tom_anim_green", DefaultColors.GREEN_TOM_ANIM);
            drumNoteAnimTomRed = new ColorGameSetting(drumsSection, "tom_anim_red", DefaultColors.RED_TOM_ANIM);
            drumNoteAnimTomYellow = new ColorGameSetting(drumsSection, "tom_anim_yellow", DefaultColors.YELLOW_TOM_ANIM);
            drumNoteAnimTomBlue = new ColorGameSetting(drumsSection, "tom_anim_blue", DefaultColors.BLUE_TOM_ANIM);
            drumNoteAnimTomSpPhrase = new ColorGameSetting(drumsSection, "tom_anim_sp_phrase", DefaultColors.SP_ANIM);
            drumNoteAnimTomSpPhraseActive = new ColorGameSetting(drumsSection, "tom_anim_sp_phrase_active", DefaultColors.SP_ALT);
            drumNoteAnimTomSpActive = new ColorGameSetting(drumsSection, "tom_anim_sp_active", DefaultColors.SP_ANIM);

            // Cymbals get their own _CYM defaults, so a tom and a cymbal on the same pad can
            // differ in color.
            drumNoteCymGreen = new ColorGameSetting(drumsSection, "cym_green", DefaultColors.GREEN_CYM);
            drumNoteCymRed = new ColorGameSetting(drumsSection, "cym_red", DefaultColors.RED_CYM);
            drumNoteCymYellow = new ColorGameSetting(drumsSection, "cym_yellow", DefaultColors.YELLOW_CYM);
            drumNoteCymBlue = new ColorGameSetting(drumsSection, "cym_blue", DefaultColors.BLUE_CYM);
            // All three cymbal star-power states, the plain phrase included, default to
            // SP_ACTIVE_CYM.
            drumNoteCymSpPhrase = new ColorGameSetting(drumsSection, "cym_sp_phrase", DefaultColors.SP_ACTIVE_CYM);
            drumNoteCymSpPhraseActive = new ColorGameSetting(drumsSection, "cym_sp_phrase_active", DefaultColors.SP_ACTIVE_CYM);
            drumNoteCymSpActive = new ColorGameSetting(drumsSection, "cym_sp_active", DefaultColors.SP_ACTIVE_CYM);

            // Cymbal animation defaults mirror the tom ones, except that the phrase and active
            // states use SP_ACTIVE_CYM_ANIM.
            drumNoteAnimCymGreen = new ColorGameSetting(drumsSection, "cym_anim_green", DefaultColors.GREEN_CYM_ANIM);
            drumNoteAnimCymRed = new ColorGameSetting(drumsSection, "cym_anim_red", DefaultColors.RED_CYM_ANIM);
            drumNoteAnimCymYellow = new ColorGameSetting(drumsSection, "cym_anim_yellow", DefaultColors.YELLOW_CYM_ANIM);
            drumNoteAnimCymBlue = new ColorGameSetting(drumsSection, "cym_anim_blue", DefaultColors.BLUE_CYM_ANIM);
            // Only the phrase-active cymbal animation falls back to the shared SP_ALT.
            drumNoteAnimCymSpPhrase = new ColorGameSetting(drumsSection, "cym_anim_sp_phrase", DefaultColors.SP_ACTIVE_CYM_ANIM);
            drumNoteAnimCymSpPhraseActive = new ColorGameSetting(drumsSection, "cym_anim_sp_phrase_active", DefaultColors.SP_ALT);
            drumNoteAnimCymSpActive = new ColorGameSetting(drumsSection, "cym_anim_sp_active", DefaultColors.SP_ACTIVE_CYM_ANIM);

            // The kick has no lane color. Its body and star-power states use DRUMS_KICK_ defaults,
            // and drumNoteAnimKick starts from DRUMS_KICK_ANIM_PHRASE, the same default as
            // drumNoteAnimKickSpPhrase below.
            drumNoteKick = new ColorGameSetting(drumsSection, "note_kick", DefaultColors.DRUMS_KICK_BODY);
            drumNoteAnimKick = new ColorGameSetting(drumsSection, "note_anim_kick", DefaultColors.DRUMS_KICK_ANIM_PHRASE);
            drumNoteKickSpPhrase = new ColorGameSetting(drumsSection, "note_kick_sp_phrase", DefaultColors.DRUMS_KICK_SP_PHRASE);
            drumNoteKickSpPhraseActive = new ColorGameSetting(drumsSection, "note_kick_sp_phrase_active", DefaultColors.DRUMS_KICK_SP_ACTIVE_PHRASE);
            drumNoteKickSpActive = new ColorGameSetting(drumsSection, "note_kick_sp_active", DefaultColors.DRUMS_KICK_SP_ACTIVE);

            // These four kick animation settings are written and read in this assignment order,
            // with the overlay between the phrase-active and active animations.
            drumNoteAnimKickSpPhrase = new ColorGameSetting(drumsSection, "note_anim_kick_sp_phrase", DefaultColors.DRUMS_KICK_ANIM_PHRASE);
            drumNoteAnimKickSpPhraseActive = new ColorGameSetting(drumsSection, "note_anim_kick_sp_phrase_active", DefaultColors.DRUMS_KICK_ANIM_SP_ACTIVE_PHRASE);
            // The key reads "note_overlay_kick_sp_phrase" even though the field prefix is "drums".
            // Renaming the field changes neither the key nor the stream position.
            drumsNoteKickOverlaySpPhrase = new ColorGameSetting(drumsSection, "note_overlay_kick_sp_phrase", DefaultColors.DRUMS_KICK_OVERLAY_SP_PHRASE);
            drumNoteAnimKickSpActive = new ColorGameSetting(drumsSection, "note_anim_kick_sp_active", DefaultColors.DRUMS_KICK_ANIM_SP_ACTIVE);

            // drums striker.
            drumStrikerCoverRed = new ColorGameSetting(drumsSection, "drums_striker_cover_red", DefaultColors.RED);
            // Drum striker keys carry a "drums_" prefix, which sets them apart from the guitar
            // striker keys.
            drumStrikerCoverYellow = new ColorGameSetting(drumsSection, "drums_striker_cover_yellow", DefaultColors.YELLOW);
            drumStrikerCoverBlue = new ColorGameSetting(drumsSection, "drums_striker_cover_blue", DefaultColors.BLUE);
            drumStrikerCoverGreen = new ColorGameSetting(drumsSection, "drums_striker_cover_green", DefaultColors.GREEN);

            // As with the guitar, head covers start from the same lane defaults as the covers.
            drumStrikerHeadCoverRed = new ColorGameSetting(drumsSection, "drums_striker_head_cover_red", DefaultColors.RED);
            drumStrikerHeadCoverYellow = new ColorGameSetting(drumsSection, "drums_striker_head_cover_yellow", DefaultColors.YELLOW);
            drumStrikerHeadCoverBlue = new ColorGameSetting(drumsSection, "drums_striker_head_cover_blue", DefaultColors.BLUE);
            drumStrikerHeadCoverGreen = new ColorGameSetting(drumsSection, "drums_striker_head_cover_green", DefaultColors.GREEN);

            // The kick has a head light setting but no cover, head cover or base setting.
            drumStrikerHeadLightRed = new ColorGameSetting(drumsSection, "drums_striker_head_light_red", DefaultColors.RED);
            drumStrikerHeadLightYellow = new ColorGameSetting(drumsSection, "drums_striker_head_light_yellow", DefaultColors.YELLOW);
            drumStrikerHeadLightBlue = new ColorGameSetting(drumsSection, "drums_striker_head_light_blue", DefaultColors.BLUE);
            drumStrikerHeadLightGreen = new ColorGameSetting(drumsSection, "drums_striker_head_light_green", DefaultColors.GREEN);
            // The kick head light shares OPEN_HEAD_LIGHT with the guitar open head light.
            drumStrikerHeadLightKick = new ColorGameSetting(drumsSection, "drums_striker_head_light_kick", DefaultColors.OPEN_HEAD_LIGHT);

            // Drum striker bases, like the five-lane guitar ones, all start as white.
            drumStrikerBaseRed = new ColorGameSetting(drumsSection, "drums_striker_base_red", DefaultColors.WHITE);
            drumStrikerBaseYellow = new ColorGameSetting(drumsSection, "drums_striker_base_yellow", DefaultColors.WHITE);
            drumStrikerBaseBlue = new ColorGameSetting(drumsSection, "drums_striker_base_blue", DefaultColors.WHITE);
            drumStrikerBaseGreen = new ColorGameSetting(drumsSection, "drums_striker_base_green", DefaultColors.WHITE);

            // other.
            generalSp = new ColorGameSetting(otherSection, "general_sp", DefaultColors.SP);
            // The general active color uses SP_ALT, the same default as the phrase-active
            // animation layers.
            generalSpActive = new ColorGameSetting(otherSection, "general_sp_active", DefaultColors.SP_ALT);
            // The flash and the main activation animation have separate defaults, so they can be
            // tuned apart.
            spActivationAnimationFlash = new ColorGameSetting(otherSection, "sp_act_flash", DefaultColors.SP_ACT_ANIM_FLASH);
            spActivationAnimation = new ColorGameSetting(otherSection, "sp_act_animation", DefaultColors.SP_ACT_ANIM);
            // The bar arrow setting is stored under "sp_bar_arrow", but its default is named
            // SP_BAR_UPPER_ARROW.
            spBarColor = new ColorGameSetting(otherSection, "sp_bar_color", DefaultColors.SP_BAR_COLOR);
            spBarElec = new ColorGameSetting(otherSection, "sp_bar_elec", DefaultColors.SP_BAR_ELEC);
            spBarArrow = new ColorGameSetting(otherSection, "sp_bar_arrow", DefaultColors.SP_BAR_UPPER_ARROW);

            // The open and kick hit flames reuse the general PURPLE and ORANGE defaults instead of
            // effect-specific ones.
            strikerHitFlameOpen = new ColorGameSetting(otherSection, "striker_hit_flame_open", DefaultColors.PURPLE);
            strikerHitFlameKick = new ColorGameSetting(otherSection, "striker_hit_flame_kick", DefaultColors.ORANGE);
            strikerHitFlame = new ColorGameSetting(otherSection, "striker_hit_flame", DefaultColors.FLAMES);
            // The star-power variants of the hit flame and the particles both fall back to SP.
            strikerHitFlameSpActive = new ColorGameSetting(otherSection, "striker_hit_flame_sp_active", DefaultColors.SP);
            strikerHitParticle = new ColorGameSetting(otherSection, "striker_hit_particles", DefaultColors.PARTICLES);
            strikerHitParticleSpActive = new ColorGameSetting(otherSection, "striker_hit_particles_sp_active", DefaultColors.SP);
            strikerHoldSpark = new ColorGameSetting(otherSection, "striker_hold_spark", DefaultColors.HOLD_SPARKS);
            // Unlike the flame and particle variants, the star-power hold spark starts from the
            // same HOLD_SPARKS default as the normal hold spark.
            strikerHoldSparkSpActive = new ColorGameSetting(otherSection, "striker_hold_spark_sp_active", DefaultColors.HOLD_SPARKS);

            // Each combo step has its own default, from COMBO_ONE to COMBO_FOUR, plus COMBO_SP for
            // star power.
            comboOne = new ColorGameSetting(otherSection, "combo_one", DefaultColors.COMBO_ONE);
            comboTwo = new ColorGameSetting(otherSection, "combo_two", DefaultColors.COMBO_TWO);
            comboThree = new ColorGameSetting(otherSection, "combo_three", DefaultColors.COMBO_THREE);
            comboFour = new ColorGameSetting(otherSection, "combo_four", DefaultColors.COMBO_FOUR);
            comboSpActive = new ColorGameSetting(otherSection, "combo_sp_active", DefaultColors.COMBO_SP);

            // The glow colors have their own _GLOW defaults; there is no glow setting for combo
            // step one.
            comboTwoGlow = new ColorGameSetting(otherSection, "combo_two_glow", DefaultColors.COMBO_TWO_GLOW);
            comboThreeGlow = new ColorGameSetting(otherSection, "combo_three_glow", DefaultColors.COMBO_THREE_GLOW);
            comboFourGlow = new ColorGameSetting(otherSection, "combo_four_glow", DefaultColors.COMBO_FOUR_GLOW);
            comboSpActiveGlow = new ColorGameSetting(otherSection, "combo_sp_active_glow", DefaultColors.COMBO_SP_GLOW);
        }

        #endregion

        #region method member

        /// <summary>
        /// Serializes each color by delegating to ColorGameSetting.WriteBinary in one fixed
        /// sequence: six-fret, guitar notes, animations, sustains, strikers, then the drums, then
        /// the shared effects and combo. No count or name is written, so the data only makes sense
        /// to ReadBinaryRemote with the same sequence. The writer is neither flushed nor closed
        /// here; the caller keeps ownership of it. SetupSettings must have run first, or the first
        /// call on a null field throws NullReferenceException.
        /// </summary>
        public void WriteBinaryRemote(BinaryWriter writer) {
            // The six-fret block comes first in the stream, in the same order as the field
            // declarations.
            sixFretGuitarNoteBlackLeft.WriteBinary(writer);
            sixFretGuitarNoteBlackMiddle.WriteBinary(writer);
            sixFretGuitarNoteBlackRight.WriteBinary(writer);
            sixFretGuitarNoteWhiteLeft.WriteBinary(writer);
            sixFretGuitarNoteWhiteMiddle.WriteBinary(writer);
            sixFretGuitarNoteWhiteRight.WriteBinary(writer);
            sixFretGuitarNoteOpen.WriteBinary(writer);
            sixFretGuitarNoteSpPhrase.WriteBinary(writer);
            sixFretGuitarNoteSpPhraseActive.WriteBinary(writer);
            sixFretGuitarNoteSpActive.WriteBinary(writer);
            sixFretGuitarNoteTapBlackLeft.WriteBinary(writer);
            sixFretGuitarNoteTapBlackMiddle.WriteBinary(writer);
            sixFretGuitarNoteTapBlackRight.WriteBinary(writer);
            sixFretGuitarNoteTapWhiteLeft.WriteBinary(writer);
            sixFretGuitarNoteTapWhiteMiddle.WriteBinary(writer);
            sixFretGuitarNoteTapWhiteRight.WriteBinary(writer);
            sixFretGuitarNoteTapOpen.WriteBinary(writer);
            sixFretGuitarSustainLeft.WriteBinary(writer);
            sixFretGuitarSustainMiddle.WriteBinary(writer);
            sixFretGuitarSustainRight.WriteBinary(writer);
            sixFretGuitarSustainOpen.WriteBinary(writer);
            sixFretGuitarSustainSpPhrase.WriteBinary(writer);
            sixFretGuitarSustainSpPhraseActive.WriteBinary(writer);
            sixFretGuitarSustainSpActive.WriteBinary(writer);
            sixFretGuitarStrikerBaseBlackLeft.WriteBinary(writer);
            sixFretGuitarStrikerBaseBlackMiddle.WriteBinary(writer);
            sixFretGuitarStrikerBaseBlackRight.WriteBinary(writer);
            sixFretGuitarStrikerBaseWhiteLeft.WriteBinary(writer);
            sixFretGuitarStrikerBaseWhiteMiddle.WriteBinary(writer);
            sixFretGuitarStrikerBaseWhiteRight.WriteBinary(writer);
            sixFretGuitarNoteHOPO.WriteBinary(writer);

            // The guitar blocks follow in declaration order: notes, animations, sustains, then
            // striker cover, head cover, head light and base.
            guitarNoteGreen.WriteBinary(writer);
            guitarNoteRed.WriteBinary(writer);
            guitarNoteYellow.WriteBinary(writer);
            guitarNoteBlue.WriteBinary(writer);
            guitarNoteOrange.WriteBinary(writer);
            guitarNoteOpen.WriteBinary(writer);
            guitarNoteSpPhrase.WriteBinary(writer);
            guitarNoteSpPhraseActive.WriteBinary(writer);
            guitarNoteSpActive.WriteBinary(writer);

            guitarNoteAnimGreen.WriteBinary(writer);
            guitarNoteAnimRed.WriteBinary(writer);
            guitarNoteAnimYellow.WriteBinary(writer);
            guitarNoteAnimBlue.WriteBinary(writer);
            guitarNoteAnimOrange.WriteBinary(writer);
            guitarNoteAnimOpen.WriteBinary(writer);
            guitarNoteAnimSpPhrase.WriteBinary(writer);
            guitarNoteAnimSpPhraseActive.WriteBinary(writer);
            guitarNoteAnimSpActive.WriteBinary(writer);

            guitarSustainGreen.WriteBinary(writer);
            guitarSustainRed.WriteBinary(writer);
            guitarSustainYellow.WriteBinary(writer);
            guitarSustainBlue.WriteBinary(writer);
            guitarSustainOrange.WriteBinary(writer);
            guitarSustainOpen.WriteBinary(writer);
            guitarSustainSpPhrase.WriteBinary(writer);
            guitarSustainSpPhraseActive.WriteBinary(writer);
            guitarSustainSpActive.WriteBinary(writer);

            guitarStrikerCoverGreen.WriteBinary(writer);
            guitarStrikerCoverRed.WriteBinary(writer);
            guitarStrikerCoverYellow.WriteBinary(writer);
            guitarStrikerCoverBlue.WriteBinary(writer);
            guitarStrikerCoverOrange.WriteBinary(writer);
            guitarStrikerHeadCoverGreen.WriteBinary(writer);
            guitarStrikerHeadCoverRed.WriteBinary(writer);
            guitarStrikerHeadCoverYellow.WriteBinary(writer);
            guitarStrikerHeadCoverBlue.WriteBinary(writer);
            guitarStrikerHeadCoverOrange.WriteBinary(writer);
            guitarStrikerHeadLightGreen.WriteBinary(writer);
            guitarStrikerHeadLightRed.WriteBinary(writer);
            guitarStrikerHeadLightYellow.WriteBinary(writer);
            guitarStrikerHeadLightBlue.WriteBinary(writer);
            guitarStrikerHeadLightOrange.WriteBinary(writer);
            guitarStrikerHeadLightOpen.WriteBinary(writer);
            guitarStrikerBaseGreen.WriteBinary(writer);
            guitarStrikerBaseRed.WriteBinary(writer);
            guitarStrikerBaseYellow.WriteBinary(writer);
            guitarStrikerBaseBlue.WriteBinary(writer);
            guitarStrikerBaseOrange.WriteBinary(writer);
            
            // From here on the order is red, yellow, blue, green, as in the declarations, even
            // though SetupSettings assigns green first. If a setting were inserted here but not at
            // the same spot in ReadBinaryRemote, every later value would land one slot off. For
            // example, drumNoteTomGreen would receive the inserted setting's bytes.
            drumNoteTomRed.WriteBinary(writer);
            drumNoteTomYellow.WriteBinary(writer);
            drumNoteTomBlue.WriteBinary(writer);
            drumNoteTomGreen.WriteBinary(writer);
            drumNoteTomSpPhrase.WriteBinary(writer);
            drumNoteTomSpPhraseActive.WriteBinary(writer);
            drumNoteTomSpActive.WriteBinary(writer);

            // Cymbal notes come before both animation blocks, which follows the declaration order
            // rather than the note-then-animation pairing used for the guitar.
            drumNoteCymRed.WriteBinary(writer);
            drumNoteCymYellow.WriteBinary(writer);
            drumNoteCymBlue.WriteBinary(writer);
            drumNoteCymGreen.WriteBinary(writer);
            drumNoteCymSpPhrase.WriteBinary(writer);
            drumNoteCymSpPhraseActive.WriteBinary(writer);
            drumNoteCymSpActive.WriteBinary(writer);

            // Tom animations are written before cymbal animations, matching their declaration
            // order.
            drumNoteAnimTomRed.WriteBinary(writer);
            drumNoteAnimTomYellow.WriteBinary(writer);
            drumNoteAnimTomBlue.WriteBinary(writer);
            drumNoteAnimTomGreen.WriteBinary(writer);
            drumNoteAnimTomSpPhrase.WriteBinary(writer);
            drumNoteAnimTomSpPhraseActive.WriteBinary(writer);
            drumNoteAnimTomSpActive.WriteBinary(writer);

            drumNoteAnimCymRed.WriteBinary(writer);
            drumNoteAnimCymYellow.WriteBinary(writer);
            drumNoteAnimCymBlue.WriteBinary(writer);
            drumNoteAnimCymGreen.WriteBinary(writer);
            drumNoteAnimCymSpPhrase.WriteBinary(writer);
            drumNoteAnimCymSpPhraseActive.WriteBinary(writer);
            drumNoteAnimCymSpActive.WriteBinary(writer);

            // The kick body and its three star-power states are written before any kick animation.
            drumNoteKick.WriteBinary(writer);
            drumNoteKickSpPhrase.WriteBinary(writer);
            drumNoteKickSpPhraseActive.WriteBinary(writer);
            drumNoteKickSpActive.WriteBinary(writer);

            drumNoteAnimKick.WriteBinary(writer);
            drumNoteAnimKickSpPhrase.WriteBinary(writer);
            drumNoteAnimKickSpPhraseActive.WriteBinary(writer);
            // The overlay sits between the phrase-active and active kick animations, so
            // ReadBinaryRemote has to read it at the same point.
            drumsNoteKickOverlaySpPhrase.WriteBinary(writer);
            drumNoteAnimKickSpActive.WriteBinary(writer);

            // Drum striker parts follow in the order cover, head cover, head light and base, and
            // only the head light block includes the kick.
            drumStrikerCoverRed.WriteBinary(writer);
            drumStrikerCoverYellow.WriteBinary(writer);
            drumStrikerCoverBlue.WriteBinary(writer);
            drumStrikerCoverGreen.WriteBinary(writer);

            drumStrikerHeadCoverRed.WriteBinary(writer);
            drumStrikerHeadCoverYellow.WriteBinary(writer);
            drumStrikerHeadCoverBlue.WriteBinary(writer);
            drumStrikerHeadCoverGreen.WriteBinary(writer);

            drumStrikerHeadLightRed.WriteBinary(writer);
            drumStrikerHeadLightYellow.WriteBinary(writer);
            drumStrikerHeadLightBlue.WriteBinary(writer);
            drumStrikerHeadLightGreen.WriteBinary(writer);
            drumStrikerHeadLightKick.WriteBinary(writer);

            drumStrikerBaseRed.WriteBinary(writer);
            drumStrikerBaseYellow.WriteBinary(writer);
            drumStrikerBaseBlue.WriteBinary(writer);
            drumStrikerBaseGreen.WriteBinary(writer);

            // The shared "other" settings are written last, starting with the general star-power
            // colors.
            generalSp.WriteBinary(writer);
            generalSpActive.WriteBinary(writer);
            spActivationAnimationFlash.WriteBinary(writer);
            spActivationAnimation.WriteBinary(writer);

            spBarColor.WriteBinary(writer);
            spBarElec.WriteBinary(writer);
            spBarArrow.WriteBinary(writer);
            
            // The hit effect colors are written in declaration order, each normal color followed
            // by its star-power variant.
            strikerHitFlameOpen.WriteBinary(writer);
            strikerHitFlameKick.WriteBinary(writer);
            strikerHitFlame.WriteBinary(writer);
            strikerHitFlameSpActive.WriteBinary(writer);
            strikerHitParticle.WriteBinary(writer);
            strikerHitParticleSpActive.WriteBinary(writer);
            strikerHoldSpark.WriteBinary(writer);
            strikerHoldSparkSpActive.WriteBinary(writer);

            // The combo block ends the stream. The four glow colors are written after all five
            // main combo colors, not interleaved with them.
            comboOne.WriteBinary(writer);
            comboTwo.WriteBinary(writer);
            comboThree.WriteBinary(writer);
            comboFour.WriteBinary(writer);
            comboSpActive.WriteBinary(writer);
            comboTwoGlow.WriteBinary(writer);
            comboThreeGlow.WriteBinary(writer);
            comboFourGlow.WriteBinary(writer);
            comboSpActiveGlow.WriteBinary(writer);
        }
    
        /// <summary>
        /// Reads the colors back by delegating to ColorGameSetting.ReadBinary in exactly the
        /// sequence WriteBinaryRemote used. Each value is assigned purely by position, so the two
        /// methods must change together. If a ReadBinary call fails partway, the settings before it
        /// have already been processed and the ones after it are not touched. The fields must
        /// already hold objects from SetupSettings, because this method only reads into existing
        /// settings and creates none.
        /// </summary>
        public void ReadBinaryRemote(BinaryReader reader) {
            // The six-fret block is read first, mirroring the start of WriteBinaryRemote.
            sixFretGuitarNoteBlackLeft.ReadBinary(reader);
            sixFretGuitarNoteBlackMiddle.ReadBinary(reader);
            sixFretGuitarNoteBlackRight.ReadBinary(reader);
            sixFretGuitarNoteWhiteLeft.ReadBinary(reader);
            sixFretGuitarNoteWhiteMiddle.ReadBinary(reader);
            sixFretGuitarNoteWhiteRight.ReadBinary(reader);
            sixFretGuitarNoteOpen.ReadBinary(reader);
            sixFretGuitarNoteSpPhrase.ReadBinary(reader);
            sixFretGuitarNoteSpPhraseActive.ReadBinary(reader);
            sixFretGuitarNoteSpActive.ReadBinary(reader);
            sixFretGuitarNoteTapBlackLeft.ReadBinary(reader);
            sixFretGuitarNoteTapBlackMiddle.ReadBinary(reader);
            sixFretGuitarNoteTapBlackRight.ReadBinary(reader);
            sixFretGuitarNoteTapWhiteLeft.ReadBinary(reader);
            sixFretGuitarNoteTapWhiteMiddle.ReadBinary(reader);
            sixFretGuitarNoteTapWhiteRight.ReadBinary(reader);
            sixFretGuitarNoteTapOpen.ReadBinary(reader);
            sixFretGuitarSustainLeft.ReadBinary(reader);
            sixFretGuitarSustainMiddle.ReadBinary(reader);
            sixFretGuitarSustainRight.ReadBinary(reader);
            sixFretGuitarSustainOpen.ReadBinary(reader);
            sixFretGuitarSustainSpPhrase.ReadBinary(reader);
            sixFretGuitarSustainSpPhraseActive.ReadBinary(reader);
            sixFretGuitarSustainSpActive.ReadBinary(reader);
            sixFretGuitarStrikerBaseBlackLeft.ReadBinary(reader);
            sixFretGuitarStrikerBaseBlackMiddle.ReadBinary(reader);
            sixFretGuitarStrikerBaseBlackRight.ReadBinary(reader);
            sixFretGuitarStrikerBaseWhiteLeft.ReadBinary(reader);
            sixFretGuitarStrikerBaseWhiteMiddle.ReadBinary(reader);
            sixFretGuitarStrikerBaseWhiteRight.ReadBinary(reader);
            sixFretGuitarNoteHOPO.ReadBinary(reader);

            // The guitar notes, animations, sustains and striker parts follow in the same order
            // they were written.
            guitarNoteGreen.ReadBinary(reader);
            guitarNoteRed.ReadBinary(reader);
            guitarNoteYellow.ReadBinary(reader);
            guitarNoteBlue.ReadBinary(reader);
            guitarNoteOrange.ReadBinary(reader);
            guitarNoteOpen.ReadBinary(reader);
            guitarNoteSpPhrase.ReadBinary(reader);
            guitarNoteSpPhraseActive.ReadBinary(reader);
            guitarNoteSpActive.ReadBinary(reader);

            guitarNoteAnimGreen.ReadBinary(reader);
            guitarNoteAnimRed.ReadBinary(reader);
            guitarNoteAnimYellow.ReadBinary(reader);
            guitarNoteAnimBlue.ReadBinary(reader);
            guitarNoteAnimOrange.ReadBinary(reader);
            guitarNoteAnimOpen.ReadBinary(reader);
            guitarNoteAnimSpPhrase.ReadBinary(reader);
            guitarNoteAnimSpPhraseActive.ReadBinary(reader);
            guitarNoteAnimSpActive.ReadBinary(reader);

            guitarSustainGreen.ReadBinary(reader);
            guitarSustainRed.ReadBinary(reader);
            guitarSustainYellow.ReadBinary(reader);
            guitarSustainBlue.ReadBinary(reader);
            guitarSustainOrange.ReadBinary(reader);
            guitarSustainOpen.ReadBinary(reader);
            guitarSustainSpPhrase.ReadBinary(reader);
            guitarSustainSpPhraseActive.ReadBinary(reader);
            guitarSustainSpActive.ReadBinary(reader);

            guitarStrikerCoverGreen.ReadBinary(reader);
            guitarStrikerCoverRed.ReadBinary(reader);
            guitarStrikerCoverYellow.ReadBinary(reader);
            guitarStrikerCoverBlue.ReadBinary(reader);
            guitarStrikerCoverOrange.ReadBinary(reader);
            guitarStrikerHeadCoverGreen.ReadBinary(reader);
            guitarStrikerHeadCoverRed.ReadBinary(reader);
            guitarStrikerHeadCoverYellow.ReadBinary(reader);
            guitarStrikerHeadCoverBlue.ReadBinary(reader);
            guitarStrikerHeadCoverOrange.ReadBinary(reader);
            guitarStrikerHeadLightGreen.ReadBinary(reader);
            guitarStrikerHeadLightRed.ReadBinary(reader);
            guitarStrikerHeadLightYellow.ReadBinary(reader);
            guitarStrikerHeadLightBlue.ReadBinary(reader);
            guitarStrikerHeadLightOrange.ReadBinary(reader);
            guitarStrikerHeadLightOpen.ReadBinary(reader);
            guitarStrikerBaseGreen.ReadBinary(reader);
            guitarStrikerBaseRed.ReadBinary(reader);
            guitarStrikerBaseYellow.ReadBinary(reader);
            guitarStrikerBaseBlue.ReadBinary(reader);
            guitarStrikerBaseOrange.ReadBinary(reader);
            
            // The drum notes restart at red, just as in the writer. Green is the fourth value here
            // even though SetupSettings assigns it first.
            drumNoteTomRed.ReadBinary(reader);
            drumNoteTomYellow.ReadBinary(reader);
            drumNoteTomBlue.ReadBinary(reader);
            drumNoteTomGreen.ReadBinary(reader);
            drumNoteTomSpPhrase.ReadBinary(reader);
            drumNoteTomSpPhraseActive.ReadBinary(reader);
            drumNoteTomSpActive.ReadBinary(reader);

            drumNoteCymRed.ReadBinary(reader);
            drumNoteCymYellow.ReadBinary(reader);
            drumNoteCymBlue.ReadBinary(reader);
            drumNoteCymGreen.ReadBinary(reader);
            drumNoteCymSpPhrase.ReadBinary(reader);
            drumNoteCymSpPhraseActive.ReadBinary(reader);
            drumNoteCymSpActive.ReadBinary(reader);

            drumNoteAnimTomRed.ReadBinary(reader);
            drumNoteAnimTomYellow.ReadBinary(reader);
            drumNoteAnimTomBlue.ReadBinary(reader);
            drumNoteAnimTomGreen.ReadBinary(reader);
            drumNoteAnimTomSpPhrase.ReadBinary(reader);
            drumNoteAnimTomSpPhraseActive.ReadBinary(reader);
            drumNoteAnimTomSpActive.ReadBinary(reader);

            drumNoteAnimCymRed.ReadBinary(reader);
            drumNoteAnimCymYellow.ReadBinary(reader);
            drumNoteAnimCymBlue.ReadBinary(reader);
            drumNoteAnimCymGreen.ReadBinary(reader);
            drumNoteAnimCymSpPhrase.ReadBinary(reader);
            drumNoteAnimCymSpPhraseActive.ReadBinary(reader);
            drumNoteAnimCymSpActive.ReadBinary(reader);

            // The kick body states come before the kick animations, as in the writer.
            drumNoteKick.ReadBinary(reader);
            drumNoteKickSpPhrase.ReadBinary(reader);
            drumNoteKickSpPhraseActive.ReadBinary(reader);
            drumNoteKickSpActive.ReadBinary(reader);

            drumNoteAnimKick.ReadBinary(reader);
            drumNoteAnimKickSpPhrase.ReadBinary(reader);
            drumNoteAnimKickSpPhraseActive.ReadBinary(reader);
            // The overlay is read fourth among the kick animations, matching its position in
            // WriteBinaryRemote.
            drumsNoteKickOverlaySpPhrase.ReadBinary(reader);
            drumNoteAnimKickSpActive.ReadBinary(reader);

            drumStrikerCoverRed.ReadBinary(reader);
            drumStrikerCoverYellow.ReadBinary(reader);
            drumStrikerCoverBlue.ReadBinary(reader);
            drumStrikerCoverGreen.ReadBinary(reader);

            drumStrikerHeadCoverRed.ReadBinary(reader);
            drumStrikerHeadCoverYellow.ReadBinary(reader);
            drumStrikerHeadCoverBlue.ReadBinary(reader);
            drumStrikerHeadCoverGreen.ReadBinary(reader);

            drumStrikerHeadLightRed.ReadBinary(reader);
            drumStrikerHeadLightYellow.ReadBinary(reader);
            drumStrikerHeadLightBlue.ReadBinary(reader);
            drumStrikerHeadLightGreen.ReadBinary(reader);
            drumStrikerHeadLightKick.ReadBinary(reader);

            drumStrikerBaseRed.ReadBinary(reader);
            drumStrikerBaseYellow.ReadBinary(reader);
            drumStrikerBaseBlue.ReadBinary(reader);
            drumStrikerBaseGreen.ReadBinary(reader);

            // The shared star-power, bar and hit effect settings are read in the same order as
            // they were written.
            generalSp.ReadBinary(reader);
            generalSpActive.ReadBinary(reader);
            spActivationAnimationFlash.ReadBinary(reader);
            spActivationAnimation.ReadBinary(reader);

            spBarColor.ReadBinary(reader);
            spBarElec.ReadBinary(reader);
            spBarArrow.ReadBinary(reader);
            
            strikerHitFlameOpen.ReadBinary(reader);
            strikerHitFlameKick.ReadBinary(reader);
            strikerHitFlame.ReadBinary(reader);
            strikerHitFlameSpActive.ReadBinary(reader);
            strikerHitParticle.ReadBinary(reader);
            strikerHitParticleSpActive.ReadBinary(reader);
            strikerHoldSpark.ReadBinary(reader);
            strikerHoldSparkSpActive.ReadBinary(reader);

            // The combo block is last; after comboSpActiveGlow the reader is left just past the
            // data WriteBinaryRemote produced.
            comboOne.ReadBinary(reader);
            comboTwo.ReadBinary(reader);
            comboThree.ReadBinary(reader);
            comboFour.ReadBinary(reader);
            comboSpActive.ReadBinary(reader);
            comboTwoGlow.ReadBinary(reader);
            comboThreeGlow.ReadBinary(reader);
            comboFourGlow.ReadBinary(reader);
            comboSpActiveGlow.ReadBinary(reader);
        }
        #endregion
    }
}
