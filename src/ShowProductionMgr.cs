/*
 * Plays reward display objects one after another. Show instantiates the prefab for the given type
 * under this object, fills its image and labels, and appends it to a queue in which only the head
 * is active. Run polls the queue every frame. Once the head object has been destroyed it drops it
 * and activates the next, so whatever destroys a display moves the queue on.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using CyraLio;

public class ShowProductionMgr : SingleTon<ShowProductionMgr>
{
    public enum TYPE
    {
        COMMANDER,
        CHAR,
        WEAPON,
        ITEM,
        EQUIP,
        SKILLGET,
        WEAPONUPGRADE,
        EQUIPUPGRADE,
        GRADE,
    };

    /// <summary>
    /// Indexed by the TYPE value cast to int, so the entries must follow the enum order.
    /// </summary>
    public GameObject[] m_gProduction;

    private List<GameObject> m_kList = new List<GameObject>();
	
	private IEnumerator Run()
    {
        while (true)
        {
            // Unity's == null is true for a destroyed object, which is how the end of a display is
            // detected; only one entry moves on per frame.
            if (m_kList.Count > 0 && m_kList[0] == null)
            {
                m_kList.RemoveAt(0);
                if (m_kList.Count > 0)
                {
                    m_kList[0].SetActive(true);
                    Destroy(m_kList[0], 2);
                }                
            }
            yield return null;
        }
    }
    void Start()
    {
        // The polling loop starts here and never exits on its own.
        StartCoroutine("Run");
    }
	
    public void Show(TYPE nType, string szName, int nTexture, string szinfo = null)
    {
        GameObject gObject = GameObject.Instantiate(m_gProduction[(int)nType]);
        gObject.transform.parent = transform;
        gObject.transform.localPosition = Vector3.zero;
        gObject.transform.localScale = Vector3.one;

        // Only the first display in the queue starts active; later ones wait hidden for Run.
        if (m_kList.Count == 0)
        {
            gObject.SetActive(true);
            Destroy(gObject, 2);
        }
        else
        {
            gObject.SetActive(false);
        }


        m_kList.Add(gObject);

        string szBook = string.Empty;
        // Skill rewards take a sprite named by the skill table's icon. Other types load a texture
        // from the folder their type maps to, named by folder plus nTexture; for example, ITEM
        // with 7 loads Textures/Item/Item7.
        if (nType == TYPE.SKILLGET)
        {
            GameObject gObj = CWLib.FindChild(gObject, "Sprite_Item");
            if (gObj)
            {
                UISprite gTexture = gObj.GetComponentInChildren<UISprite>();
                TableMgr.Skill kskill = SingleTon<TableMgr>.Instance.GetSkill(nTexture);
                gTexture.spriteName = kskill.icon; 
            }
        }
        else
        {
            UITexture gTexture = gObject.GetComponentInChildren<UITexture>();
            if (nType == TYPE.COMMANDER)
            {
                szBook = "P_Commander";
            }
            if (nType == TYPE.CHAR)
            {
                szBook = "P_Char";
            }
            if(nType == TYPE.WEAPON || nType == TYPE.WEAPONUPGRADE)
            {
                szBook = "B_Weapon";
            }
            if(nType == TYPE.ITEM)
            {
                szBook = "Item";
            }
            if(nType == TYPE.EQUIP || nType == TYPE.EQUIPUPGRADE)
            {
                szBook = "CombatEquip";
            }
            if(nType == TYPE.SKILLGET)
            {
                szBook = "CombatEquip";
            }
            if(nType == TYPE.GRADE)
            {
                szBook = "Grade";
            }
            
            gTexture.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture(szBook, nTexture);
        }

        // Both labels are optional in the prefab; a missing child is skipped.
        GameObject gname = CWLib.FindChild(gObject, "Label_NameORCount");
        if (gname != null)
        {
            UILabel glabel = gname.GetComponent<UILabel>();
            glabel.text = szName;
        }

        GameObject gstat = CWLib.FindChild(gObject, "Label_Stat");
        if(gstat != null)
        {
            UILabel glabel = gstat.GetComponent<UILabel>();
            glabel.text = szinfo;
        }
	}
}
