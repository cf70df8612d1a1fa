/*
 * Maps three named app.config sections to typed classes, each holding five ranging parameters:
 * sigma estimate limit, signal limit, timing budget in milliseconds and pre-range and final-range
 * VCSEL clocks. Each class loads its section once, through a static field initializer that calls
 * ConfigurationManager.GetSection with the section name, and returns it through Settings. The "as"
 * cast makes Settings null when the section is absent or declared with another type, so callers
 * must handle null. Every attribute is marked required, so the config element is expected to
 * supply all five values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Configuration;
using System;

namespace EwokEVK
{
    /// <summary>
    /// High-speed profile: its defaults pair the shortest timing budget of the three (30 ms) with
    /// the same 14/10 VCSEL clocks as the high-accuracy profile.
    /// </summary>
    public class HighSpeedRangingConfig : ConfigurationSection
    {
        // private static
            static HighSpeedRangingConfig settings = ConfigurationManager.GetSection("HighSpeedRangingConfig") as HighSpeedRangingConfig;

        // public static readonly 
            public static HighSpeedRangingConfig Settings { get { return settings; } } // Specific to this class

        // public properties
            [ConfigurationProperty("sigmaEstLimit", DefaultValue = 32f, IsRequired = true)]
            public float SigmaEstLimit { 
                // ConfigurationSection keeps values as objects keyed by attribute name; the cast
                // works only while this key matches the name in ConfigurationProperty exactly.
                get { return (float) this["sigmaEstLimit"]; } 
                set { this["sigmaEstLimit"] = value; }  
            }

            /// <summary>
            /// Same 0.25 default as the high-accuracy profile; the long-range profile lowers it to
            /// 0.1.
            /// </summary>
            [ConfigurationProperty("signalLimit", DefaultValue = 0.25f, IsRequired = true)]
            public float SignalLimit
            {
                get { return (float)this["signalLimit"]; }
                set { this["signalLimit"] = value; }
            }

            [ConfigurationProperty("timingBudgetMs", DefaultValue = 30f, IsRequired = true)]
            public float TimingBudgetMs
            {
                get { return (float)this["timingBudgetMs"]; }
                set { this["timingBudgetMs"] = value; }
            }

            /// <summary>
            /// The default is an int literal to match the Int32 property, as 32f matches the float
            /// properties above; a mismatched literal type would break the cast in the getter.
            /// </summary>
            [ConfigurationProperty("preRangeVcselClks", DefaultValue = 14, IsRequired = true)]
            public Int32 PreRangeVcselClks
            {
                get { return (Int32)this["preRangeVcselClks"]; }
                set { this["preRangeVcselClks"] = value; }
            }

            [ConfigurationProperty("finalRangeVcselClks", DefaultValue = 10, IsRequired = true)]
            public Int32 FinalRangeVcselClks
            {
                get { return (Int32)this["finalRangeVcselClks"]; }
                set { this["finalRangeVcselClks"] = value; }
            }
    } // End config class HighSpeedRangingConfig
} // End namespace


namespace EwokEVK
{
    /// <summary>
    /// Long-range profile: its defaults have the loosest limits of the three (sigma 60 against 32
    /// and 18, signal 0.1 against 0.25) and the longest VCSEL clocks (18/14 against 14/10).
    /// </summary>
    public class LongRangeConfig : ConfigurationSection
    {
        // private static
            static LongRangeConfig settings = ConfigurationManager.GetSection("LongRangeConfig") as LongRangeConfig;

        // public static readonly 
            public static LongRangeConfig Settings { get { return settings; } } // Specific to this class

        // public properties
            [ConfigurationProperty("sigmaEstLimit", DefaultValue = 60f, IsRequired = true)]
            public float SigmaEstLimit
            {
                get { return (float)this["sigmaEstLimit"]; }
                set { this["sigmaEstLimit"] = value; }
            }

            [ConfigurationProperty("signalLimit", DefaultValue = 0.1f, IsRequired = true)]
            public float SignalLimit
            {
                get { return (float)this["signalLimit"]; }
                set { this["signalLimit"] = value; }
            }

            /// <summary>
            /// The 33 ms default sits just above the high-speed 30 ms and far below the
            /// high-accuracy 200 ms.
            /// </summary>
            [ConfigurationProperty("timingBudgetMs", DefaultValue = 33f, IsRequired = true)]
            public float TimingBudgetMs
            {
                get { return (float)this["timingBudgetMs"]; }
                set { this["timingBudgetMs"] = value; }
            }

            [ConfigurationProperty("preRangeVcselClks", DefaultValue = 18, IsRequired = true)]
            public Int32 PreRangeVcselClks
            {
                get { return (Int32)this["preRangeVcselClks"]; }
                set { this["preRangeVcselClks"] = value; }
            }

            [ConfigurationProperty("finalRangeVcselClks", DefaultValue = 14, IsRequired = true)]
            public Int32 FinalRangeVcselClks
            {
                get { return (Int32)this["finalRangeVcselClks"]; }
                set { this["finalRangeVcselClks"] = value; }
            }
    } // End config class LongRangeConfig
} // End namespace

namespace EwokEVK
{
    /// <summary>
    /// High-accuracy profile: its defaults have the tightest sigma limit (18) and the longest
    /// timing budget (200 ms), with the high-speed profile's clocks.
    /// </summary>
    public class HighAccuracyRangingConfig : ConfigurationSection
    {
        // private static
            static HighAccuracyRangingConfig settings = ConfigurationManager.GetSection("HighAccuracyRangingConfig") as HighAccuracyRangingConfig;

        // public static readonly 
            public static HighAccuracyRangingConfig Settings { get { return settings; } } // Specific to this class

        // public properties
            [ConfigurationProperty("sigmaEstLimit", DefaultValue = 18f, IsRequired = true)]
            public float SigmaEstLimit
            {
                get { return (float)this["sigmaEstLimit"]; }
                set { this["sigmaEstLimit"] = value; }
            }

            [ConfigurationProperty("signalLimit", DefaultValue = 0.25f, IsRequired = true)]
            public float SignalLimit
            {
                get { return (float)this["signalLimit"]; }
                set { this["signalLimit"] = value; }
            }

            /// <summary>
            /// The 200 ms default is about 6.7 times the high-speed budget of 30 ms.
            /// </summary>
            [ConfigurationProperty("timingBudgetMs", DefaultValue = 200f, IsRequired = true)]
            public float TimingBudgetMs
            {
                get { return (float)this["timingBudgetMs"]; }
                set { this["timingBudgetMs"] = value; }
            }

            [ConfigurationProperty("preRangeVcselClks", DefaultValue = 14, IsRequired = true)]
            public Int32 PreRangeVcselClks
            {
                get { return (Int32)this["preRangeVcselClks"]; }
                set { this["preRangeVcselClks"] = value; }
            }

            [ConfigurationProperty("finalRangeVcselClks", DefaultValue = 10, IsRequired = true)]
            public Int32 FinalRangeVcselClks
            {
                get { return (Int32)this["finalRangeVcselClks"]; }
                set { this["finalRangeVcselClks"] = value; }
            }
    } // End config class HighAccuracyRangingConfig
} // End namespace
