using UnityEngine;

/// <summary>
/// What blocks and items ask of the running game.
/// </summary>
public interface IGameManager
{
    void DropEntityItemServer(int _itemRawData, int _count, Vector3 _pos, Vector3 _rotation, Vector3 _randomPosAdd, float _lifetime, int _entityId, int _slot);

    void SpawnParticleEffect(ParticleEffect _pe, bool _bSendToClients, int _entityIdThatCaused);
}
