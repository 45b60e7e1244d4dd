/// <summary>
/// A byte buffer of which only the first size bytes are used; NetMan.WriteObject sends just
/// those, prefixed with their length.
/// </summary>
public class SizedArray
{
    public byte[] array;
    public int size;

    public SizedArray(byte[] array, int size)
    {
        this.array = array;
        this.size = size;
    }
}
