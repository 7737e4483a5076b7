/*
 * Creates objects by name from a flat table supplied by a subclass, decoding each stored name with
 * GameUtils.DecodeName and building the matching type with Activator.
 */
using System;

public abstract class ClassFactoryBase
{
    protected abstract object[] getTable();
    protected ClassFactoryBase() { }

    public object CreateInstance(string _className)
    {
        object[] table = getTable();
        // Slots alternate, with a Type at each even index and its char array name at the next odd
        // index; the first match wins, and no match returns null.
        for (int i = 0; i < table.Length / 2; i++)
            if (_className.Equals(GameUtils.DecodeName((char[])table[i * 2 + 1])))
                try
                {
                    return Activator.CreateInstance((Type)table[i * 2]);
                }
                catch (Exception e)
                {
                    throw new Exception("Class '" + GameUtils.DecodeName((char[])table[i * 2 + 1]) + "' not found! Msg: " + e.Message);
                }
        return null;
    }
}
