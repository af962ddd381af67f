/*
 * Defines the ordered log levels, with None (-1) below Debug, and converts between levels and
 * one-letter codes. AsString maps each real level to its letter and anything else to "?".
 * LevelFromString upper-cases its input and maps any other value, including "?", to None, so every
 * level round-trips.
 */
namespace Velrovo.Platform.Logging
{
	/// <summary>
	/// Logging levels specifying the importance of a logline.
	/// The levels are ascending, i.e. Debug is the least important, Fatal most.
	/// </summary>
	public enum Level : int
    {
    	None = -1,
		Debug = 0,
		Info = 1,
		Warn = 2,
		Error = 3,
		Fatal = 4
	}
	
	public static class LevelUtil
	{
		public static string AsString(this Level level)
		{
			switch (level)
			{
				case Level.Debug :
					return "D";

				case Level.Info :
					return "I";

				case Level.Warn :
					return "W";

				case Level.Error :
					return "E";

				case Level.Fatal :
					return "F";
                
                default:
                    return "?";
			}
		}

		public static Level LevelFromString(string str)
		{
            // A null str throws NullReferenceException here; "w" and "W" both give Warn.
            switch (str.ToUpper())
            {
                case "D" :
                    return Level.Debug;
                    
                case "I" :
                    return Level.Info;
                    
                case "W" :
                    return Level.Warn;
                    
                case "E" :
                    return Level.Error;
                    
                case "F" :
                    return Level.Fatal;
                
                default :
                    return Level.None;
            }
		}
	}
}
