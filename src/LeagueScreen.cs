/*
 * An empty UIScreen subclass that adds no behaviour of its own.
 */
using UnityEngine;

public class LeagueScreen : UIScreen
{
}
