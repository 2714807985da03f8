/*
 * One row of the ranking reward scroll. _Num indexes RankingRewardTable, and SetScreen shows the
 * grade image, the rank range as "min-max" (for example "1-10"), and up to four reward slots. A
 * slot with an item count of 0 is hidden, and its texture and label keep their last values. A slot
 * with a nonzero count is shown with its item texture and count.
 */
using UnityEngine;

public class RankingReward : DynamicScrollItem
{
	public UILabel Label_RankingGrade;
	public UITexture Texture_RankingGrade;
	public UITexture Texture_RewardItem1;
	public UILabel Label_RewardItemCount1;
	public UITexture Texture_RewardItem2;
	public UILabel Label_RewardItemCount2;
	public UITexture Texture_RewardItem3;
	public UILabel Label_RewardItemCount3;
	public UITexture Texture_RewardItem4;
	public UILabel Label_RewardItemCount4;
	public GameObject Sprite_RewardSlot1;
	public GameObject Sprite_RewardSlot2;
	public GameObject Sprite_RewardSlot3;
	public GameObject Sprite_RewardSlot4;

	public override void SetScreen()
	{
		TableMgr.RankingReward _data = SingleTon<TableMgr>.Instance.RankingRewardTable[_Num];
		Texture_RankingGrade.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("ranking", _data.RankingImage);
		Label_RankingGrade.text = string.Format("{0}-{1}", _data.RankValueMin, _data.RankValueMax);


		if (_data.ItemCount1 == 0) {
			Sprite_RewardSlot1.SetActive (false);
		} else {
			Sprite_RewardSlot1.SetActive (true);
			Texture_RewardItem1.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", _data.ItemType1);
			Label_RewardItemCount1.text = string.Format("{0}", _data.ItemCount1);
		}
		if (_data.ItemCount2 == 0) {
			Sprite_RewardSlot2.SetActive (false);
		} else {
			Sprite_RewardSlot2.SetActive (true);
			Texture_RewardItem2.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", _data.ItemType2);
			Label_RewardItemCount2.text = string.Format("{0}", _data.ItemCount2);
		}
		if (_data.ItemCount3 == 0) {
			Sprite_RewardSlot3.SetActive (false);
		} else {
			Sprite_RewardSlot3.SetActive (true);
			Texture_RewardItem3.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", _data.ItemType3);
			Label_RewardItemCount3.text = string.Format("{0}", _data.ItemCount3);
		}
		if (_data.ItemCount4 == 0) {
			Sprite_RewardSlot4.SetActive (false);
		} else {
			Sprite_RewardSlot4.SetActive (true);
			Texture_RewardItem4.mainTexture = SingleTon<ResourceMgr>.Instance.GetTexture("Item", _data.ItemType4);
			Label_RewardItemCount4.text = string.Format("{0}", _data.ItemCount4);
		}

		// The base class update runs after all the slots are filled.
		base.SetScreen();
	}

	/// <summary>
	/// Adds no behaviour to a click; it only passes it to the base class.
	/// </summary>
	public override void OnClick()
	{
		base.OnClick();
	}
}
