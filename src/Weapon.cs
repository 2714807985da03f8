/*
 * Holds one equipped weapon's table number, type and ammunition, and plays its fire and reload
 * sounds at the effects volume from preferences.
 */
using UnityEngine;
public class Weapon : MonoBehaviour
{
    #region Members
    private int _Num;
    private string _Type;
    public ParticleSystem _ParticleSystem;
    public AudioSource[] _AudioSource;
	int _Bullet = 0;
    #endregion
    #region Initialization methods
    public void SetWeapon(int _Num, int EquipBullet)
    {
        this._Num = _Num;
        _Type = SingleTon<TableMgr>.Instance.GetWeaponType(_Num);
		// Capacity is the table's bullet count plus extra ammunition from equipment. Reload resets
		// to the same sum.
		_Bullet = SingleTon<TableMgr>.Instance.GetWeaponBullet (_Num) + EquipBullet;
    }
    #endregion
    #region Public methods
    public int GetNum()
    {
        return _Num;
    }
    public string GetType()
    {
        return _Type;
    }
    public int GetBullet()
    {

        return _Bullet;
    }
    public void Shot()
    {
        PlayAudioSource(0);
        if (_ParticleSystem)
        {
            _ParticleSystem.Play();
        }
        _Bullet--;
    }
	public void Reload(int EquipBullet)
    {
        PlayAudioSource(1);
		_Bullet = SingleTon<TableMgr>.Instance.GetWeaponBullet (_Num) + EquipBullet;
    }
    #endregion
    #region Private methods
    /// <summary>
    /// Index 0 is the firing sound and 1 the reload sound, so _AudioSource needs at least two
    /// entries.
    /// </summary>
    private void PlayAudioSource(int _Num)
    {
        _AudioSource[_Num].volume = SingleTon<PrefsMgr>.Instance.GetFX();
        _AudioSource[_Num].Play();
    }
    #endregion
}
