/// <summary>
/// A packet held back for one client while it still loads the world (SvEntity.holdPackets), and
/// sent to it later as it was. The args array may be shared with other receivers, so it is kept
/// as given and never changed.
/// </summary>
public class Packet
{
    public int channel;
    public byte packet;
    public object[] args;

    public Packet(int channel, byte packet, object[] args)
    {
        this.channel = channel;
        this.packet = packet;
        this.args = args;
    }

    public void SendToEntity(SvEntity entity)
    {
        entity.netMan.SendToConnection(entity.GetConnection(), channel, packet, args);
    }
}
