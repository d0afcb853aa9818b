/*
 * Keeps a process-wide registry of fonts by name plus a default font, and builds fonts from named
 * character sets. Init must run before AddFont or a named Get, because the dictionary is null
 * until then. Get with no name, or with a name that is not registered, falls back to the font
 * given to SetDefault, and throws when none is set. The string preprocessor and the text direction
 * are static, so every font instance shares them.
 */
using System;
using System.Collections.Generic;

namespace LanteTra.UI.Font
{
    public partial class Font
    {
        [Obsolete("Костыль. Его надо убрать")]
        private float liheHeightModif = 1.254f;

        /// <summary>
        /// When set, it is applied to the text at the start of every CreateTextMesh call.
        /// </summary>
        private static Func<string, string> stringPreprocess;

        private static TextDirection direction = TextDirection.leftToRight;
        
        /// <summary>
        /// Makes a font with one character list per given set name, in argument order. Glyph lookup
        /// tries the lists in that order, so an earlier set wins when two sets share a character.
        /// Throws when no set is given.
        /// </summary>
        public static Font CreateDistanceFeildFont(params string[] characterSets)
        {
        	if (characterSets.Length == 0)
        	{
        		throw new ArgumentException("characterSets is empty");
        	}

		    var result = new Font();
        	
        	result.characterLists = new CharacterList[characterSets.Length];
        	
        	for (int i = 0; i < characterSets.Length; i++)
		    {
        		result.characterLists[i] = CharacterList.Get(characterSets[i]);
        	}
        	
            return result;
        }
        
        #region static
        /// <summary>
        /// Base fonts store.
        /// </summary>
        private static Dictionary<string, Font> fontsBase;
        private static Font defaultFont;

        public static void Init()
        {
            fontsBase = new Dictionary<string, Font>(10);
        }

	    internal static Font Get()
	    {
		    if (defaultFont == null)
		    {
				throw new Exception("no default font");
		    }
		    
		    return defaultFont;
	    }

	    public static Font Get(string name = null)
	    {
	        if (name == null)
	        {
		        if (defaultFont == null)
		        {
			        throw new Exception("no default font");
		        }
		        
		        return defaultFont;
	        }

	        if (fontsBase.ContainsKey(name))
	            return fontsBase[name];
	        
	        if (defaultFont == null)
	        {
		        throw new Exception("no default font");
	        }
	        
	        return defaultFont;
	    }

	    /// <summary>
	    /// Dictionary.Add throws ArgumentException when the name is already registered.
	    /// </summary>
	    public static void AddFont(string name, Font font)
        {
            fontsBase.Add(name, font);
        }

        public static void SetDefault(Font font)
        {
            defaultFont = font;
        }

        internal static void UnloadAllFonts()
        {
	        
        }
        
        #endregion static
    }
}
