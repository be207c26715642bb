using UnityEngine;

/// <summary>
/// How one agent stands toward another agent. relType is one of "Neutral", "Friendly",
/// "Annoyed", "Hateful", "Aligned", "LightAligned" (hired) and "Submissive" (bought); hate and
/// strikes are the grudge counters that move it.
/// </summary>
[System.Serializable]
public class Relationship
{
	public Agent agent;
	public string relType = "Neutral";
	public int hate;
	public int strikes;
}
