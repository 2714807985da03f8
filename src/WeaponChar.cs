/*
 * Draws one character slot in the WeaponMgr scroll. It loads the portrait for the character at
 * slot _Num, moves the shared marker _Equip[0] onto the slot that WeaponMgr reports as selected,
 * and shows that character's grade icon and step. Clicking a slot with a loaded portrait selects
 * it and redraws it.
 */
using UnityEngine;

public class WeaponChar : DynamicScrollItem
{
    #region Variable
    public UITexture	_Texture;
    public UITexture	_Grade;				//등급
    public UILabel		_GradeStep;			//등급 스텝
    #endregion

    #region Function
    #region public
    public override void SetScreen()
    {



        _Texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Char", BaseWindow<WeaponMgr>.Instance.GetCharIDX(_Num));		
		
        if (BaseWindow<WeaponMgr>.Instance.GetSelectedChar() == _Num)
        {		  
            BaseWindow<WeaponMgr>.Instance._Equip[0].parent = transform;
            BaseWindow<WeaponMgr>.Instance._Equip[0].localPosition = Vector3.zero;
        }
				
		
        int grade = SingleTon<PlayerMgr>.Instance.GetCharGrade(BaseWindow<WeaponMgr>.Instance.GetCharIDX(_Num));
        // A grade of zero or less is looked up as grade 1.
        if (grade <= 0) {
            grade = 1;
        }
        TableMgr.Grade gd = SingleTon<TableMgr>.Instance.GetGrade(1, grade);
		
        // Step 0 shows no number.
        if (gd._Step == 0) {
            _GradeStep.text = string.Empty;
        } else {
            _GradeStep.text = gd._Step.ToString();
        }
        _Grade.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Grade", gd._Icon);

    }
	
    public override void OnClick()
    {
        if (_Texture.mainTexture != null)
        {
            BaseWindow<WeaponMgr>.Instance.CharSelect(_Num);
            SetScreen();
        }		
		
        base.OnClick();
    }
    #endregion
    #endregion
}
