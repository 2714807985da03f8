using UnityEngine;

public class CharItem : DynamicScrollItem
{
    public UISprite _Sprite;
    public UITexture _Texture;
    public UITexture _Grade;

    public UILabel _GradeStep;

    /// <summary>
    /// Looks up character number for this slot by passing _Num to GetShopNum with table 5, the same
    /// lookup SetScreen uses.
    /// </summary>
    public override int GetDBNum()
    {
        return SingleTon<TableMgr>.Instance.GetShopNum(5, _Num);
    }

    public override void SetScreen()
    {
        int Num = SingleTon<TableMgr>.Instance.GetShopNum(5, _Num);
        bool UseGradeSystem = true;

        int Grade = SingleTon<PlayerMgr>.Instance.GetCharGrade(Num);

        // A grade of zero or below still reads the grade-1 row for the lookup, but UseGradeSystem
        // hides both grade widgets at the end.
        if (Grade <= 0)
        {
            Grade = 1;
            UseGradeSystem = false;
        }

        TableMgr.Grade pGrade = SingleTon<TableMgr>.Instance.GetGrade((int)eWindowType.CHAR, Grade);

        // With no row or step 0 the label is cleared and _Grade keeps whatever texture it already
        // had.
        if (pGrade == null || pGrade._Step == 0)
        {
            _GradeStep.text = string.Empty;
        }
        else
        {
            _GradeStep.text = pGrade._Step.ToString();
            _Grade.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Grade", pGrade._Icon);
        }

        _Texture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture(eObjectType.Char.ToString(), Num);

        // Level 0 draws the portrait gray with the sprite hidden; otherwise the sprite shows only
        // when CharMgr's IDX list holds Num.
        if (SingleTon<PlayerMgr>.Instance.GetCharLv(Num) == 0)
        {
            _Texture.shader = SingleTon<SystemMgr>.Instance._Shader[(int)eShader.GRAY];
            _Sprite.gameObject.SetActive(false);
        }
        else if (BaseWindow<CharMgr>.Instance.CheckCharIDXList(Num))
        {
            _Texture.shader = SingleTon<SystemMgr>.Instance._Shader[(int)eShader.DEFAULT];
            _Sprite.gameObject.SetActive(true);
        }
        else
        {
            _Texture.shader = SingleTon<SystemMgr>.Instance._Shader[(int)eShader.DEFAULT];
            _Sprite.gameObject.SetActive(false);
        }

        // The selection is compared with the slot number _Num, not Num; the shared _Equip object
        // is moved under this item and centred on it.
        if (BaseWindow<CharMgr>.Instance.GetSelectedChar() == _Num)
        {
            BaseWindow<CharMgr>.Instance._Equip.parent = transform;
            BaseWindow<CharMgr>.Instance._Equip.localPosition = Vector3.zero;
        }

        _GradeStep.gameObject.SetActive(UseGradeSystem);
        _Grade.gameObject.SetActive(UseGradeSystem);
    }

    public override void OnClick()
    {
        // Selection happens only when a portrait texture loaded; SetScreen then redraws so _Equip
        // moves here.
        if (_Texture.mainTexture != null)
        {
            BaseWindow<CharMgr>.Instance.CharSelect(_Num);
            SetScreen();
        }
        base.OnClick();
    }
}
