/*
 * Static lookup of player position data: for each field side and each tactic it stores an array of
 * four PlayerPositionData. GetTactic picks one by adding an optional state suffix to the tactic's
 * enum name. The static initializer builds the table once, and GetTactic returns the stored arrays
 * themselves, so callers share them. Tactic names, the suffix rule in GetTactic and the keys of
 * Tactics must stay in step, because lookups parse strings into TACTICS.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static only: there are no instances, and all data lives in the shared Tactics dictionary.
/// </summary>
public static class TeamTactics
{
    /// <summary>
    /// Sides key the outer dictionary of Tactics; only TS_LEFT and TS_RIGHT have entries.
    /// </summary>
    public enum TEAM_SIDE
    {
        TS_LEFT,
        TS_RIGHT,
        /// <summary>
        /// TS_COUNT has no entry in Tactics; its int value equals the number of real sides.
        /// </summary>
        TS_COUNT
    }

    /// <summary>
    /// Each base tactic has _A and _D variants named as the base name plus an underscore and the
    /// state, which GetTactic relies on. GameMatchInfo inside GameSetup's saved Data holds these
    /// values, and JsonUtility stores enums as ints, so reordering members changes how saved
    /// tactics read back.
    /// </summary>
    public enum TACTICS
    {
        /// <summary>
        /// Offensive group: T_OFFENSIVE with state A or D resolves to T_OFFENSIVE_A or
        /// T_OFFENSIVE_D.
        /// </summary>
        T_OFFENSIVE,
        T_OFFENSIVE_A,
        T_OFFENSIVE_D,
        /// <summary>
        /// Parsing compares the whole built string, so the extra underscore here is harmless:
        /// T_OFFENSIVE_SUPPORT with state A becomes T_OFFENSIVE_SUPPORT_A.
        /// </summary>
        T_OFFENSIVE_SUPPORT,
        T_OFFENSIVE_SUPPORT_A,
        T_OFFENSIVE_SUPPORT_D,
        /// <summary>
        /// Control group; on both sides the base T_CONTROL array holds the same values as
        /// T_OFFENSIVE_SUPPORT, but they are separate array instances.
        /// </summary>
        T_CONTROL,
        T_CONTROL_A,
        T_CONTROL_D,
        /// <summary>
        /// Defensive group; with the other three groups it makes twelve tactics, each present for
        /// both sides.
        /// </summary>
        T_DEFENSIVE,
        T_DEFENSIVE_A,
        T_DEFENSIVE_D,
        /// <summary>
        /// T_COUNT is likewise absent from the table; its int value, 12, equals the number of real
        /// tactics.
        /// </summary>
        T_COUNT
    }

    /// <summary>
    /// The outer key is the side and the inner key the tactic; both sides list all twelve tactics,
    /// and every array has four entries. Every left-side array starts with PlayerPositionData(2)
    /// and every right-side array with PlayerPositionData(47). On both sides, T_OFFENSIVE_D and
    /// T_OFFENSIVE_SUPPORT_D hold equal values. The field is public and mutable, so any code can
    /// replace entries.
    /// </summary>
    public static Dictionary<TEAM_SIDE, Dictionary<TACTICS, PlayerPositionData[]>> Tactics = new Dictionary<TEAM_SIDE, Dictionary<TACTICS, PlayerPositionData[]>>()
    {
        //This are the position for each team, for each state and for each tactic
        {
            TEAM_SIDE.TS_LEFT,
            new Dictionary<TACTICS, PlayerPositionData[]>()
            {
                //Offensive tactics
                {
                    TACTICS.T_OFFENSIVE,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(21),
                        new PlayerPositionData(23),
                        new PlayerPositionData(22)
                    }
                },
                {
                    TACTICS.T_OFFENSIVE_A,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(40),
                        new PlayerPositionData(44),
                        new PlayerPositionData(42)
                    }
                },
                {
                    TACTICS.T_OFFENSIVE_D,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(11),
                        new PlayerPositionData(13),
                        new PlayerPositionData(17)
                    }
                },
                {
                    TACTICS.T_OFFENSIVE_SUPPORT,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(16),
                        new PlayerPositionData(18),
                        new PlayerPositionData(22)
                    }
                },
                {
                    TACTICS.T_OFFENSIVE_SUPPORT_A,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(41),
                        new PlayerPositionData(43),
                        new PlayerPositionData(37)
                    }
                },
                {
                    TACTICS.T_OFFENSIVE_SUPPORT_D,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(11),
                        new PlayerPositionData(13),
                        new PlayerPositionData(17)
                    }
                },
                //Control tactics
                {
                    TACTICS.T_CONTROL,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(16),
                        new PlayerPositionData(18),
                        new PlayerPositionData(22)
                    }
                },
                {
                    TACTICS.T_CONTROL_A,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(30),
                        new PlayerPositionData(34),
                        new PlayerPositionData(37)
                    }
                },
                {
                    TACTICS.T_CONTROL_D,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(11),
                        new PlayerPositionData(13),
                        new PlayerPositionData(12)
                    }
                },
                //Defensive tactics
                {
                    TACTICS.T_DEFENSIVE,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(10),
                        new PlayerPositionData(14),
                        new PlayerPositionData(22)
                    }
                },
                {
                    TACTICS.T_DEFENSIVE_A,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(26),
                        new PlayerPositionData(28),
                        new PlayerPositionData(37)
                    }
                },
                {
                    TACTICS.T_DEFENSIVE_D,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(2),
                        new PlayerPositionData(6),
                        new PlayerPositionData(8),
                        new PlayerPositionData(12)
                    }
                }
            }
        },
        {
            TEAM_SIDE.TS_RIGHT,
            new Dictionary<TACTICS, PlayerPositionData[]>()
            {
                {
                    //Offensive tactics
                    TACTICS.T_OFFENSIVE,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(26),
                        new PlayerPositionData(28),
                        new PlayerPositionData(27)
                    }
                },
                {
                    TACTICS.T_OFFENSIVE_A,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(5),
                        new PlayerPositionData(9),
                        new PlayerPositionData(7)
                    }
                },
                {
                    TACTICS.T_OFFENSIVE_D,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(36),
                        new PlayerPositionData(38),
                        new PlayerPositionData(32)
                    }
                },
                //Offensive support tactics
                {
                    TACTICS.T_OFFENSIVE_SUPPORT,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(31),
                        new PlayerPositionData(33),
                        new PlayerPositionData(27)
                    }
                },
                {
                    TACTICS.T_OFFENSIVE_SUPPORT_A,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(6),
                        new PlayerPositionData(8),
                        new PlayerPositionData(12)
                    }
                },
                {
                    TACTICS.T_OFFENSIVE_SUPPORT_D,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(36),
                        new PlayerPositionData(38),
                        new PlayerPositionData(32)
                    }
                },
                //Control tactics
                {
                    TACTICS.T_CONTROL,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(31),
                        new PlayerPositionData(33),
                        new PlayerPositionData(27)
                    }
                },
                {
                    TACTICS.T_CONTROL_A,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(15),
                        new PlayerPositionData(19),
                        new PlayerPositionData(12)
                    }
                },
                {
                    TACTICS.T_CONTROL_D,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(36),
                        new PlayerPositionData(38),
                        new PlayerPositionData(37)
                    }
                },
                //Defensive tactics
                {
                    TACTICS.T_DEFENSIVE,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(35),
                        new PlayerPositionData(39),
                        new PlayerPositionData(27)
                    }
                },
                {
                    TACTICS.T_DEFENSIVE_A,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(21),
                        new PlayerPositionData(23),
                        new PlayerPositionData(12)
                    }
                },
                {
                    TACTICS.T_DEFENSIVE_D,
                    new PlayerPositionData[]
                    {
                        new PlayerPositionData(47),
                        new PlayerPositionData(41),
                        new PlayerPositionData(43),
                        new PlayerPositionData(37)
                    }
                },
            }
        }
    };

    /// <summary>
    /// Resolves a tactic plus an optional state by building an enum name string, parsing it back to
    /// TACTICS and indexing both dictionaries; nothing is copied.
    /// </summary>
    public static PlayerPositionData[] GetTactic(TEAM_SIDE SIDE, TACTICS tactic, string state = null)
    {
        // Example: T_DEFENSIVE with state "A" gives "T_DEFENSIVE_A"; with a null state the tactic
        // name is used alone.
        string name = tactic.ToString() + (state != null ? "_" + state : string.Empty);
        // Enum.Parse in this overload is case-sensitive and throws ArgumentException when the name
        // is not a member. Examples are state "a", state "X", or an already suffixed tactic such
        // as T_OFFENSIVE_A with state "A", which yields T_OFFENSIVE_A_A.
        TACTICS query = (TACTICS)System.Enum.Parse(typeof(TACTICS), name);
        // A side or tactic without an entry, TS_COUNT or T_COUNT, makes this indexer throw
        // KeyNotFoundException.
        return Tactics[SIDE][query];
    }

}
