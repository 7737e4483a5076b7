/*
 * Holds per-group damage multipliers read from damage_bonus XML elements and returns them by
 * group, with 1 as the neutral answer for any group it does not know.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class DamageMultiplier
{
    private Dictionary<string, float> multi = new Dictionary<string, float>();

    private void SetMultiplier(string group, float value)
    {
        // Indexer assignment, so a repeated target overwrites the earlier multiplier instead of
        // throwing.
        this.multi[group] = value;
    }

    public float Get(string _group)
    {
        // A null group or a group never parsed yields 1, so callers can multiply without checking
        // first.
        if ((_group == null) || (this.multi == null))
        {
            return 1f;
        }
        if (!this.multi.ContainsKey(_group))
        {
            return 1f;
        }
        return this.multi[_group];
    }

    public void Parse(XmlElement _damageBonus)
    {
        if (!_damageBonus.HasAttribute("target"))
        {
            throw new Exception("Attribute 'target' missing on damage_bonus");
        }
        string attribute = _damageBonus.GetAttribute("target");
        if (!_damageBonus.HasAttribute("multiplier"))
        {
            throw new Exception("Attribute 'multiplier' missing on damage_bonus");
        }
        float num = GameUtils.ParseFloat(_damageBonus.GetAttribute("multiplier"));
        this.SetMultiplier(attribute, num);
    }
}
