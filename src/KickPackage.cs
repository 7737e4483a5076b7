/*
 * Carries a reason string to a client as a PlayerDenied packet. Write puts the base data and then
 * the reason, Read restores only the reason, and Process hands it to the connection callback's
 * PlayerDenied.
 */
using System;
using System.IO;

public class KickPackage : NetPackage {

    public String reason;

    public KickPackage() {
    }

    public KickPackage(String _reason) {
        this.reason = _reason;
    }

    public override NetPacketType GetPacketId() {
        return NetPacketType.PlayerDenied;
    }

    public override void Read(BinaryReader _reader) {
        this.reason = _reader.ReadString();
    }

    public override void Write(BinaryWriter _writer) {
        base.Write(_writer);
        _writer.Write(this.reason);
    }

    public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback) {
        _netConnectionCallback.PlayerDenied(reason);
    }

    public override int GetSizeInBytes() {
        return 20;
    }
}
