/*
 * A serializable class that declares no fields, so it stores no data.
 */
using System;

[Serializable]
public class PlayerRaceResults
{
}
