/*
 * Decides whether a scene object should be visible from game variables and switches it on or off.
 * Check waits until both managers exist and the stage is ready. It then either evaluates the
 * formula in m_szValues or tests up to three variable conditions, joined left to right by the two
 * AND/OR links. Show activates the object only once per registration, and RegData clears that
 * latch before handing the component to CWVariableMgr.
 */
using UnityEngine;
using CyraLio;
using B83.ExpressionParser;

#region CWConditionShow
public class CWConditionShow : MonoBehaviour
{
    public enum OPERATOR
    {
        EQUALITY,
        LARGE,
        SMALL,
        DIFFERENT
    }

    public enum ORAND
    {
        AND,
        OR
    }

    public string m_Param;

    public string m_Value;

    public OPERATOR m_Operator = OPERATOR.EQUALITY;

    public ORAND m_OrAnd1 = ORAND.AND;

    public string m_Param2;

    public string m_Value2;

    public OPERATOR m_Operator2 = OPERATOR.EQUALITY;

    public ORAND m_OrAnd2 = ORAND.AND;

    public string m_Param3;

    public string m_Value3;

    public OPERATOR m_Operator3 = OPERATOR.EQUALITY;

    /// <summary>
    /// Formula text. When it holds more than one character it replaces the three single conditions
    /// completely.
    /// </summary>
    public string m_szValues;

    private ExpressionParser parser = new ExpressionParser();

    /// <summary>
    /// Latch that makes repeated Show(true) calls do nothing until Clear resets it.
    /// </summary>
    protected bool m_bOnceflag = false;

    /// <summary>
    /// Returns false while CWVariableMgr or StageMgr is missing, or while the stage is not ready.
    /// Because of this, callers must ask again later rather than treat a false result as final.
    /// </summary>
    public bool Check()
    {
        if (CWVariableMgr.Instance == null)
        {
            return false;
        }

        if (StageMgr.Instance == null)
        {
            return false;
        }

        if (false == StageMgr.Instance.m_StageReady)
        {
            return false;
        }

        // 이 방식이면 if 체크가 사라진다
        if (m_szValues != null && m_szValues.Length > 1)
        {
            // A formula result of exactly zero means hidden and any other value means shown. A
            // one-character string skips this branch and falls through to the single conditions.
            Expression exp = parser.EvaluateExpression(m_szValues);
            if (exp.Value == 0)
            {
                return false;
            }

            return true;
        }

        bool flag1 = false;
        bool flag2 = false;
        bool flag3 = false;

        if (m_Param != null && m_Param.Length > 0)
        {
            // EQUALITY and DIFFERENT compare the raw strings, so "1" and "1.0" are not equal.
            // LARGE and SMALL compare the converted floats instead.
            string buf1 = CWVariableMgr.Instance.GetValue(m_Param);
            float fValue1 = CyraLio.CWLib.ConvertFloat(buf1);
            float fValue2 = CyraLio.CWLib.ConvertFloat(m_Value);

            if (CWConditionShow.OPERATOR.EQUALITY == m_Operator && buf1 == m_Value)
            {
                flag1 = true;
            }

            // LARGE holds when the variable exceeds m_Value. With m_Value "5" and a variable of
            // "7", 5 < 7 gives true.
            if (CWConditionShow.OPERATOR.LARGE == m_Operator && fValue2 < fValue1)
            {
                flag1 = true;
            }

            if (CWConditionShow.OPERATOR.SMALL == m_Operator && fValue2 > fValue1)
            {
                flag1 = true;
            }

            if (CWConditionShow.OPERATOR.DIFFERENT == m_Operator && buf1 != m_Value)
            {
                flag1 = true;
            }
        }
        else
        {
            // An empty parameter name counts as satisfied, so unused slots never block an AND.
            flag1 = true;
        }

        if (m_Param2 != null && m_Param2.Length > 0)
        {
            string buf2 = CWVariableMgr.Instance.GetValue(m_Param2);
            float fValue1 = CyraLio.CWLib.ConvertFloat(buf2);
            float fValue2 = CyraLio.CWLib.ConvertFloat(m_Value2);

            if (CWConditionShow.OPERATOR.EQUALITY == m_Operator2 && buf2 == m_Value2)
            {
                flag2 = true;
            }

            if (CWConditionShow.OPERATOR.LARGE == m_Operator2 && fValue2 < fValue1)
            {
                flag2 = true;
            }

            if (CWConditionShow.OPERATOR.SMALL == m_Operator2 && fValue2 > fValue1)
            {
                flag2 = true;
            }

            if (CWConditionShow.OPERATOR.DIFFERENT == m_Operator2 && buf2 != m_Value2)
            {
                flag2 = true;
            }
        }
        else
        {
            // This permanently rewrites the serialized link to AND. An empty second slot therefore
            // always joins the first result with AND.
            m_OrAnd1 = ORAND.AND;
            flag2 = true;
        }

        if (m_Param3 != null && m_Param3.Length > 0)
        {
            string buf3 = CWVariableMgr.Instance.GetValue(m_Param3);
            float fValue1 = CyraLio.CWLib.ConvertFloat(buf3);
            float fValue2 = CyraLio.CWLib.ConvertFloat(m_Value3);

            if (CWConditionShow.OPERATOR.EQUALITY == m_Operator3 && buf3 == m_Value3)
            {
                flag3 = true;
            }

            if (CWConditionShow.OPERATOR.LARGE == m_Operator3 && fValue2 < fValue1)
            {
                flag3 = true;
            }

            if (CWConditionShow.OPERATOR.SMALL == m_Operator3 && fValue2 > fValue1)
            {
                flag3 = true;
            }

            if (CWConditionShow.OPERATOR.DIFFERENT == m_Operator3 && buf3 != m_Value3)
            {
                flag3 = true;
            }
        }
        else
        {
            // This does the same for the second link when the third slot is empty.
            m_OrAnd2 = ORAND.AND;
            flag3 = true;
        }

        if (CWConditionShow.ORAND.AND == m_OrAnd1 && CWConditionShow.ORAND.AND == m_OrAnd2)
        {
            if (flag1 && flag2 && flag3)
            {
                return true;
            }
        }

        if (CWConditionShow.ORAND.AND == m_OrAnd1 && CWConditionShow.ORAND.OR == m_OrAnd2)
        {
            // && binds tighter than ||, so this reads as (flag1 && flag2) || flag3. A true third
            // condition alone is enough.
            if (flag1 && flag2 || flag3)
            {
                return true;
            }
        }

        if (CWConditionShow.ORAND.OR == m_OrAnd1 && CWConditionShow.ORAND.OR == m_OrAnd2)
        {
            if (flag1 || flag2 || flag3)
            {
                return true;
            }
        }

        if (CWConditionShow.ORAND.OR == m_OrAnd1 && CWConditionShow.ORAND.AND == m_OrAnd2)
        {
            // This reads as flag1 || (flag2 && flag3).
            if (flag1 || flag2 && flag3)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Showing also activates the first child. Hiding only deactivates the object itself and does
    /// not reset the latch.
    /// </summary>
    public virtual void Show(bool flag)
    {
        if (true == flag)
        {
            if (true == m_bOnceflag)
            {
                return;
            }

            m_bOnceflag = true;

            this.gameObject.SetActive(flag);

            if (this.gameObject.transform && 0 < this.gameObject.transform.childCount)
            {
                Transform _tChild = this.gameObject.transform.GetChild(0);

                if (_tChild != null)
                {
                    _tChild.gameObject.SetActive(flag);
                }
            }
        }
        else
        {
            // This checks activeSelf, so an object that is already off is left untouched.
            if (this.gameObject.activeSelf == true)
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    public virtual void Clear()
    {
        m_bOnceflag = false;
    }

    /// <summary>
    /// Only an active object registers. An object that starts inactive is never handed to
    /// CWVariableMgr from Start.
    /// </summary>
    public virtual void RegData()
    {
        if (CWVariableMgr.Instance == null)
        {
            return;
        }

        if (this.gameObject.activeSelf == false)
        {
            return;
        }

        // The latch must be reset before registering, so that the next Show(true) takes effect
        // again.
        Clear();

        CWVariableMgr.Instance.AddData(this);
    }

    // Use this for initialization
    void Start()
    {
        RegData();
    }
}
#endregion
