using System;

/// <summary>
/// A skill (or, for a diagnostic scanner, a scanner) that must be owned at NeededSkillLevel first.
/// </summary>
[Serializable]
public class NeededSkill
{
    public int NeededSkillID;
    public int NeededSkillLevel;
}
