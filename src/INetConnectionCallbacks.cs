/*
 * Declares the calls that a received network package makes on the game while it is being
 * processed. As GameStatsPacket.Process shows, NetPackage.Process receives an implementation
 * alongside the World. Only the signatures are fixed here, so what each call does comes from the
 * class that implements it.
 */
using System.Collections.Generic;

/// <summary>
/// What received packages do to the game (GameManager).
/// </summary>
public interface INetConnectionCallbacks
{
    void PlayerDenied(string _reason);

    void SimpleRPC(int _entityId, SimpleRPCType _type, bool _bFromNetwork, bool _bEditor);

    void PlaySoundAtEntity(int _entityId, string _audioClip, EnumSoundPlayMode _playMode, bool _bEditor, int _excludePlayer);

    void SetBlocksOnClients(int _excludeEntityId, SetBlocksPacket _packet);

    void ChangeBlocks(List<BlockPosType> _blocks);

    void LootContainerSlotChangedServer(LootContainer2 _container, int _slot, ItemStack _stack, bool _bWasEmpty);

    void LootContainerSetEmptyServer(int _x, int _y, int _z);

    void RemoveChunk(long _chunkKey);

    void RequestToEnterGame(int _clientId, string _playerName);

    void PlayerId(int _entityId);

    void ChatMessage(EnumGameMessages _type, string _message, int _senderEntityId, string _senderName);
}
