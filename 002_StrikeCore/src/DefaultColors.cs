/*
 * Defines a shared palette of colour constants. Each one is built once as a static readonly field
 * by passing three float components to the HexColor constructor, and every component here lies
 * between 0 and 1. Fields are grouped by what they tint: notes, their in-app variants, cymbals,
 * toms, sustains, star power, drum kicks, particles and combo levels. Many fields repeat the same
 * numbers, but each is its own constructed value, so editing one field's numbers never changes
 * another.
 */
namespace StrikeCore
{
    /// <summary>
    /// The class is static and never instantiated. Its field values are fixed when the type is
    /// first initialised, because readonly fields cannot be reassigned afterwards.
    /// </summary>
    public static class DefaultColors
    {
        /// <summary>
        /// GREEN_ANIM, GREEN_TOM and GREEN_SUSTAIN repeat GREEN's exact numbers, so recolouring
        /// green everywhere means editing each of them.
        /// </summary>
        public static readonly HexColor GREEN = new HexColor(0f,1f,0f);
        public static readonly HexColor RED =new HexColor(1f,0f,0f);
        public static readonly HexColor YELLOW =new HexColor(1f,1f,0f);
        /// <summary>
        /// BLUE_TOM copies BLUE exactly, while BLUE_SUSTAIN raises the middle component from .541
        /// to .776.
        /// </summary>
        public static readonly HexColor BLUE =new HexColor(0,.541f,1f);
        public static readonly HexColor ORANGE =new HexColor(1f,.702f,0);
        public static readonly HexColor PURPLE = new HexColor(.733f,0,1f);
        
        //notes (in-app)
        public static readonly HexColor GREEN_ANIM = new HexColor(0f,1f,0f);
        /// <summary>
        /// Apart from GREEN_ANIM, which equals GREEN, each in-app variant raises some components of
        /// its base colour; for example, YELLOW goes from 1,1,0 to 1,1,.345 here.
        /// </summary>
        public static readonly HexColor RED_ANIM = new HexColor(1,.549f,.549f);
        public static readonly HexColor YELLOW_ANIM = new HexColor(1,1,.345f);
        public static readonly HexColor BLUE_ANIM = new HexColor(.47f,.823f,1);
        public static readonly HexColor ORANGE_ANIM = new HexColor(1,.749f,.16f);
        
        //cymbal notes
        public static readonly HexColor RED_CYM = new HexColor(1, .275f, .392f);
        /// <summary>
        /// Cymbal colours depart slightly from the base set; for example, GREEN_CYM uses .05 where
        /// GREEN uses 0. RED_CYM_ANIM below holds the same numbers as RED_ANIM.
        /// </summary>
        public static readonly HexColor YELLOW_CYM = new HexColor(1,.9f,.196f);
        public static readonly HexColor BLUE_CYM = new HexColor(.117f, .392f, 1);
        public static readonly HexColor GREEN_CYM = new HexColor(.05f, 1,0.05f);
        //cymbal notes (in-app)
        public static readonly HexColor RED_CYM_ANIM = new HexColor(1, .549f, .549f);
        public static readonly HexColor YELLOW_CYM_ANIM = new HexColor(1,.94f, .36f);
        public static readonly HexColor BLUE_CYM_ANIM = new HexColor(.38f, .62f, 1f);
        public static readonly HexColor GREEN_CYM_ANIM = new HexColor(.65f, 1,0.486f);

        //tom notes
        public static readonly HexColor RED_TOM = new HexColor(1f, 0, 0);
        /// <summary>
        /// The four tom colours reuse exactly the numbers of RED, YELLOW, BLUE and GREEN.
        /// </summary>
        public static readonly HexColor YELLOW_TOM = new HexColor(1f,1f,0f);
        public static readonly HexColor BLUE_TOM = new HexColor(0, .541f, 1);
        public static readonly HexColor GREEN_TOM = new HexColor(0f,1f,0f);
        //tom notes (in-app)
        public static readonly HexColor RED_TOM_ANIM = new HexColor(1, .185f, .185f);
        public static readonly HexColor YELLOW_TOM_ANIM = new HexColor(1,1, .15f);
        public static readonly HexColor BLUE_TOM_ANIM = new HexColor(.15f, .523f, 1);
        public static readonly HexColor GREEN_TOM_ANIM = new HexColor(.1f,1 ,0.1f);
        
        
        //note sustains
        public static readonly HexColor GREEN_SUSTAIN = new HexColor(0f,1f,0f);
        /// <summary>
        /// OPEN_SUSTAIN is the one sustain not named after a base colour and has no matching entry
        /// above.
        /// </summary>
        public static readonly HexColor RED_SUSTAIN = new HexColor(1f,0f,0f);
        public static readonly HexColor YELLOW_SUSTAIN = new HexColor(1f,1f,0f);
        public static readonly HexColor BLUE_SUSTAIN = new HexColor(0f,.776f,1f);
        public static readonly HexColor ORANGE_SUSTAIN = new HexColor(1,.827f,.235f);
        public static readonly HexColor OPEN_SUSTAIN = new HexColor(.86f,.2f,.98f);
        //star powers and highway flames
        public static readonly HexColor SP = new HexColor(0f,1f,1f);
        public static readonly HexColor SP_ALT = new HexColor(1f,1f,1f);
        public static readonly HexColor SP_ACT_ANIM = new HexColor(0,.76f,.9f);
        public static readonly HexColor SP_ACT_ANIM_FLASH = new HexColor(0,.163f,.752f);
        /// <summary>
        /// Each decimal literal is stored as the nearest float, so in these long values and the
        /// combo fields below, digits beyond about seven significant ones have no effect.
        /// </summary>
        public static readonly HexColor SP_BAR_COLOR = new HexColor(0,.2830189f,.2830189f);
        public static readonly HexColor SP_BAR_ELEC = new HexColor(.7f,.7f,.7f);
        public static readonly HexColor SP_BAR_LOWER_ARROW = new HexColor(0f,1f,1f);
        public static readonly HexColor SP_BAR_UPPER_ARROW = new HexColor(.5f,1,1);
        public static readonly HexColor SP_ANIM = new HexColor(.321f,1,1);
        /// <summary>
        /// SP_ACTIVE_CYM and SP_ACTIVE_CYM_ANIM carry identical numbers, as do SP and
        /// SP_BAR_LOWER_ARROW.
        /// </summary>
        public static readonly HexColor SP_ACTIVE_CYM = new HexColor(.49f,1,.843f);
        public static readonly HexColor SP_ACTIVE_CYM_ANIM = new HexColor(.49f,1,.843f);

        //drums
        public static readonly HexColor DRUMS_KICK_BODY = new HexColor(1,.275f,0);
        /// <summary>
        /// DRUMS_KICK_SP_PHRASE equals DRUMS_KICK_BODY, and DRUMS_KICK_ANIM_SP_ACTIVE equals SP.
        /// </summary>
        public static readonly HexColor DRUMS_KICK_SP_PHRASE = new HexColor(1,.275f,0);
        public static readonly HexColor DRUMS_KICK_SP_ACTIVE_PHRASE = new HexColor(1f,1,1);
        public static readonly HexColor DRUMS_KICK_SP_ACTIVE = new HexColor(0, .569f,.471f);
        public static readonly HexColor DRUMS_KICK_ANIM_PHRASE = new HexColor(1f,1f,0f);
        public static readonly HexColor DRUMS_KICK_ANIM_SP_ACTIVE_PHRASE = new HexColor(1f,1f,1f);
        public static readonly HexColor DRUMS_KICK_ANIM_SP_ACTIVE = new HexColor(0f,1f,1f);
        public static readonly HexColor DRUMS_KICK_OVERLAY_SP_PHRASE = new HexColor(0, .847f, .847f);
        public static readonly HexColor OPEN_HEAD_LIGHT = new HexColor(1, .808f, .5255f);
                        
        //note particles and shine
        public static readonly HexColor WHITE = new HexColor(1f,1f,1f);
        public static readonly HexColor PARTICLES = new HexColor(1, 0.315f, 0);
        public static readonly HexColor FLAMES = new HexColor(1,0.7176471f,0.427451f);
        public static readonly HexColor HOLD_SPARKS = new HexColor(1,.0745f,0);
        public static readonly HexColor COMBO_ONE = new HexColor(1,0.8666667f,0);
        public static readonly HexColor COMBO_TWO = new HexColor(0.837931f,0.3483165f,0);
        /// <summary>
        /// COMBO_THREE reuses GREEN's numbers, and COMBO_SP_GLOW equals WHITE.
        /// </summary>
        public static readonly HexColor COMBO_THREE = new HexColor(0f,1f,0f);
        public static readonly HexColor COMBO_FOUR =new HexColor(.5294118f,.3058824f,.6196079f);
        public static readonly HexColor COMBO_SP =new HexColor(0,.8f,.8f);
        public static readonly HexColor COMBO_TWO_GLOW = new HexColor(1f,1f,0f);
        public static readonly HexColor COMBO_THREE_GLOW = new HexColor(.9411765f,1,.9429066f);
        public static readonly HexColor COMBO_FOUR_GLOW = new HexColor(.9128874f,.697f,1);
        public static readonly HexColor COMBO_SP_GLOW = new HexColor(1f,1f,1f);

        /// <summary>
        /// BLACK holds .25 in every component rather than 0, which gives a dark grey value.
        /// </summary>
        public static readonly HexColor BLACK = new HexColor(.25f,.25f,.25f);
    }
}
