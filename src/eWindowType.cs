/*
 * Window kind, the type passed to TableMgr.GetGrade (0 is the commander's).
 */
public enum eWindowType
{
    CHAR = 1,
}
