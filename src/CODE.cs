/*
 * Code values compared with player flags; VALUE.ONE is a flag that is set.
 */
public class CODE
{
    public enum VALUE
    {
        ONE = 1,
    }
}
