/*
 * Index into SystemMgr._Shader: the normal look, or greyed out for what is not owned.
 */
public enum eShader
{
    DEFAULT = 0,
    GRAY = 1,
}
