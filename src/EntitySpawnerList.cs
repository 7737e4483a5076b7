/*
 * Keeps a versioned list of EntitySpawner objects, and each element is written and read through
 * its own Write and Read methods.
 */
using UnityEngine;



public class EntitySpawnerList : PList<EntitySpawner> {
    public EntitySpawnerList() : base(CurrentSaveVersion) {
        writeElement  = (_bw, _el) => _el.Write(_bw);
        readElement = (_br, _version) => {
            var _esp = new EntitySpawner();
            _esp.Read(_br);
            return _esp;
        };
        
    }

    public static uint CurrentSaveVersion = 1;
}
