/*
 * Object kinds; the name is the texture folder and file prefix, as in "Textures/Char/Char1".
 */
public enum eObjectType
{
    Char,
}
