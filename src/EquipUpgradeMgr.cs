/*
 * Shows and performs upgrades of the equipment selected in EquipMgr. Show calls SetScreen, which
 * stores that equipment's table row and player data in m_Equip and m_kEquipdata and displays the
 * two level-scaled fees. Click_Random and Click_Upgrade then read those stored fields, so they
 * depend on SetScreen having run for the current selection. Each button checks copies and fee,
 * raises the stat through AddState, deducts fee and copies, increments the level, sends the
 * equipment to NetworkMgr and closes. The random path charges the min fee for a random gain; the
 * max path charges the max fee for the top gain.
 */
using UnityEngine;

public class EquipUpgradeMgr : NormalPopup<EquipUpgradeMgr> 
{
    public UITexture		    Texture_RandomUPItem;
    public UITexture		    Texture_MaxUPItem;

    public UILabel               Label_RandomUPCount;
    public UILabel               Label_MaxUPCount;

    /// <summary>
    /// Fees as displayed when SetScreen last ran: m_nResource1 for the random upgrade, m_nResource2
    /// for the max one.
    /// </summary>
    int                         m_nResource1;
    int                         m_nResource2;
    int                         m_nResourceType;

    TableMgr.Equip              m_Equip;
    PlayerMgr.Equipdata         m_kEquipdata;


    public override void Show()
    {
        SetScreen();
        Open();
    }


    void SetScreen()
    {
        PlayerMgr.Equipdata kEquipdata = SingleTon<PlayerMgr>.Instance.GetEquipdata(EquipMgr.Instance.GetSelectedEquip());
        TableMgr.Equip kEquip = SingleTon<TableMgr>.Instance.GetEquip(EquipMgr.Instance.GetSelectedEquip());

        // Without a table row nothing is drawn, and the stored fields keep whatever the previous
        // Show put there.
        if (kEquip == null)
        {
            Debug.LogError(string.Empty);
            return;
        }

        m_Equip = kEquip;
        m_kEquipdata = kEquipdata;

        Texture_RandomUPItem.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", kEquip.MinUpgradeFeeType);
        Texture_MaxUPItem.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", kEquip.MaxUpgradeFeeType);

        int nLevel = kEquipdata.level;

        m_nResourceType = kEquip.MinUpgradeFeeType;

        int nCnt = kEquip.Upgrade + (kEquipdata.level * kEquip.Upgradeup);
        // Each fee grows linearly with level: a base count of 100, a per-level step of 20 and
        // level 3 give 100 + 3 * 20 = 160.
        int nMinResource = kEquip.MinUpgradeFeeCount + (nLevel * kEquip.MinUpgradeFeeUpCount);
        Label_RandomUPCount.text = nMinResource.ToString();
        int nMaxResource = kEquip.MaxUpgradeFeeCount + (nLevel * kEquip.MaxUpgradeFeeUpCount);
        Label_MaxUPCount.text = nMaxResource.ToString();

        m_nResource1 = nMinResource;
        m_nResource2 = nMaxResource;
    }
    
    public override void Click_Close()
    {		
		Close();
	}


    /// <summary>
    /// Builds the text for the popup shown after an upgrade. It tests the stats in a fixed order
    /// and uses the first one above zero, or returns an empty string when none is.
    /// </summary>
    string GetStat(TableMgr.Equip equip, float val)
    {
        if (equip.damage > 0)
            return string.Format("{0} : +{1}", SingleTon<TableMgr>.Instance.GetLanguage(45), val);
        else if (equip.defense > 0)
            return string.Format("{0} : +{1}", SingleTon<TableMgr>.Instance.GetLanguage(51), val);
        else if (equip.hitrate > 0.0f)
            return string.Format("{0} : +{1}", SingleTon<TableMgr>.Instance.GetLanguage(52), val);
        else if (equip.evasiontrate > 0.0f)
            return string.Format("{0} : +{1}", SingleTon<TableMgr>.Instance.GetLanguage(53), val);
        else if (equip.CriRate > 0.0f)
            return string.Format("{0} : +{1}", SingleTon<TableMgr>.Instance.GetLanguage(54), val);
        else if (equip.CriDamage > 0.0f)
            return string.Format("{0} : +{1}", SingleTon<TableMgr>.Instance.GetLanguage(262), val);
        else if (equip.Bullet > 0.0f)
            return string.Format("{0} : +{1}", SingleTon<TableMgr>.Instance.GetLanguage(263), val);
        else if (equip.MaxHp > 0)
            return string.Format("{0} : +{1}", SingleTon<TableMgr>.Instance.GetLanguage(264), val);

        return string.Empty;
    }

    /// <summary>
    /// Picks the gain for the equipment's stat: bMax takes the UPMAX value, otherwise Random.Range
    /// between UPMIN and UPMAX. The checks are not exclusive, so each positive stat overwrites val
    /// and the last positive one in this order decides. With no positive stat, val stays 0.
    /// </summary>
    void AddState(bool bMax)
    {
        float val = 0;
        PlayerMgr.Equipdata kEquipdata = SingleTon<PlayerMgr>.Instance.GetEquipdata(EquipMgr.Instance.GetSelectedEquip());

        if (m_Equip.damage > 0)
        {
            if (bMax)
                val = m_Equip.damageUPMAX;
            else
                val = Random.Range(m_Equip.damageUPMIN, m_Equip.damageUPMAX);
        }

        if (m_Equip.defense > 0)
        {
            if (bMax)
                val = m_Equip.defenseUPMAX;
            else
                val = Random.Range(m_Equip.defenseUPMIN, m_Equip.defenseUPMAX);
        }

        if (m_Equip.hitrate > 0.0f)
        {
            if (bMax)
                val = m_Equip.hitrateUPMAX;
            else
                val = Random.Range(m_Equip.hitrateUPMIN, m_Equip.hitrateUPMAX);
        }

        if (m_Equip.evasiontrate > 0.0f)
        {
            if (bMax)
                val = m_Equip.evasiontrateUPMAX;
            else
                val = Random.Range(m_Equip.evasiontrateUPMIN, m_Equip.evasiontrateUPMAX);
        }

        if (m_Equip.CriRate > 0.0f)
        {
            if (bMax)
                val = m_Equip.CriRateUPMAX;
            else
                val = Random.Range(m_Equip.CriRateUPMIN, m_Equip.CriRateUPMAX);
        }

        if (m_Equip.CriDamage > 0.0f)
        {
            if (bMax)
                val = m_Equip.CriDamageUPMAX;
            else
                val = Random.Range(m_Equip.CriDamageUPMIN, m_Equip.CriDamageUPMAX);
        }

        if (m_Equip.Bullet > 0.0f)
        {
            if (bMax)
                val = m_Equip.BulletUPMAX;
            else
                val = Random.Range(m_Equip.BulletUPMIN, m_Equip.BulletUPMAX);
        }

        if (m_Equip.MaxHp > 0)
        {
            if (bMax)
                val = m_Equip.MaxHpUPMAX;
            else
                val = Random.Range(m_Equip.MaxHpUPMIN, m_Equip.MaxHpUPMAX);
        }

        int EquipIDX = EquipMgr.Instance.GetSelectedEquip();

        // The gain is added to the Equipdata fetched here from PlayerMgr. The same value goes to
        // GetStat, so the popup reports the amount applied.
        kEquipdata.Value += val;

        string Stat = GetStat(m_Equip, val);

        SingleTon<ShowProductionMgr>.Instance.Show(ShowProductionMgr.TYPE.EQUIPUPGRADE, SingleTon<TableMgr>.Instance.GetLanguage(m_Equip.Name), m_Equip._IDX, Stat);
    }

    public void Click_Random()
    {	
        // Copies needed grow with level: Upgrade 5 and Upgradeup 2 at level 3 need 5 + 2 * 3 = 11,
        // so a Cnt of 10 stops here with a popup.
        if (m_kEquipdata.Cnt < m_Equip.Upgrade + (m_Equip.Upgradeup * m_kEquipdata.level))
        {
            OneButtonMgr.Instance.Show(null, 0, 498);

            return;
        }

        double lResource = SingleTon<PlayerMgr>.Instance.GetResource(m_Equip.MinUpgradeFeeType);
        int nResource = m_Equip.MinUpgradeFeeCount + (m_Equip.MinUpgradeFeeUpCount * m_kEquipdata.level);

        // The fee is recomputed from the table and current level rather than read from
        // m_nResource1.
        if (lResource < nResource)
        {
            OneButtonMgr.Instance.Show(null, 0, 340);

            return;
        }

        // AddState runs before the level is incremented, and the copy cost below uses the old
        // level, so it equals the amount checked above. With Cnt 15 and a need of 11, Cnt becomes
        // 4 and level becomes 4.
        AddState(false);

        SingleTon<PlayerMgr>.Instance.AddResource(m_Equip.MinUpgradeFeeType, (-1) * nResource, false);
        m_kEquipdata.Cnt -= m_Equip.Upgrade + (m_Equip.Upgradeup * m_kEquipdata.level);
        m_kEquipdata.level++;

        SingleTon<NetworkMgr>.Instance.UpdateEquip(m_Equip._IDX);
        Close();
        EquipMgr.Instance.SetSelectEquip();
	}

    public void Click_Upgrade()
    {
        if (m_kEquipdata.Cnt < m_Equip.Upgrade + (m_Equip.Upgradeup * m_kEquipdata.level))
        {
            OneButtonMgr.Instance.Show(null, 0, 498);

            return;
        }

        double lResource = SingleTon<PlayerMgr>.Instance.GetResource(m_Equip.MaxUpgradeFeeType);
        // The max path charges the MaxUpgradeFee type and count, scaled by level the same way as
        // the random path.
        int nResource = m_Equip.MaxUpgradeFeeCount + (m_Equip.MaxUpgradeFeeUpCount * m_kEquipdata.level);

        if (lResource < nResource)
        {
            Debug.Log("돈이 없음!");
            OneButtonMgr.Instance.Show(null, 0, 340);

            return;
        }

        // bMax true makes AddState grant the stat's UPMAX value instead of a random roll.
        AddState(true);

        SingleTon<PlayerMgr>.Instance.AddResource(m_Equip.MaxUpgradeFeeType, (-1) * nResource, false);
        m_kEquipdata.Cnt -= m_Equip.Upgrade + (m_Equip.Upgradeup * m_kEquipdata.level);
        m_kEquipdata.level++;
        SingleTon<NetworkMgr>.Instance.UpdateEquip(m_Equip._IDX);
        Close();
        EquipMgr.Instance.SetSelectEquip();
    }
}
