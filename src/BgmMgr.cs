/*
 * Background music: one AudioSource per track. Play stops the others and plays the track at the
 * music volume of the options, which the playing track keeps following.
 */
using UnityEngine;

public class BgmMgr : SingleTon<BgmMgr>
{
	public AudioSource[]	_BGM;
	AudioSource				m_kPlaying;

	public void Play(int nIndex)
	{
		foreach(AudioSource kBgm in _BGM)
			kBgm.Stop();

		m_kPlaying			= _BGM[nIndex];
		m_kPlaying.volume	= SingleTon<PrefsMgr>.Instance.GetBGM();
		m_kPlaying.Play();
	}

	void Update()
	{
		if(m_kPlaying)
			m_kPlaying.volume = SingleTon<PrefsMgr>.Instance.GetBGM();
	}
}
