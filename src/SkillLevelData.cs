using System;

/// <summary>
/// Cost and training time of one skill level; a Diamond cost above zero is charged instead of Money.
/// </summary>
[Serializable]
public class SkillLevelData
{
    public int Level;
    public double Money;
    public int Diamond;
    public int Duration;
}
