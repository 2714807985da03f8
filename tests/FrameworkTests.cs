/*
 * Tests of the game's framework classes: a popup opened and then closed by Escape through
 * PopupMgr, also when the popup over it was destroyed, and the answers of CWLib.ConvertInt for
 * empty and bad text.
 */
using CyraLio;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void EscapeClosesTheTopPopup()
    {
        EngineLoop.Reset();
        SingleTon<PlayerMgr>.Instance.Tuto = 2;   // Escape is ignored during the tutorial

        BaseWindow<HelpMgr>.Instance.Show();
        Assert.True(BaseWindow<HelpMgr>.Instance.IsShow());
        Assert.True(BaseWindow<HelpMgr>.Instance._Visible[0].activeSelf);
        Assert.Equal(1, SingleTon<PopupMgr>.Instance.PopupCnt());

        Input.PressKey(KeyCode.Escape);
        EngineLoop.Frame();

        Assert.False(BaseWindow<HelpMgr>.Instance.IsShow());
        Assert.False(BaseWindow<HelpMgr>.Instance._Visible[0].activeSelf);
        Assert.Equal(0, SingleTon<PopupMgr>.Instance.PopupCnt());
    }

    [Fact]
    public void EscapeClosesThePopupUnderADestroyedOne()
    {
        EngineLoop.Reset();
        SingleTon<PlayerMgr>.Instance.Tuto = 2;

        BaseWindow<HelpMgr>.Instance.Show();
        GameinfoMgr kInfo = BaseWindow<GameinfoMgr>.Instance;
        kInfo.Show(1, 100);
        Object.Destroy(kInfo.gameObject);
        EngineLoop.Frame();

        Input.PressKey(KeyCode.Escape);
        EngineLoop.Frame();

        Assert.False(BaseWindow<HelpMgr>.Instance.IsShow());
        Assert.Equal(0, SingleTon<PopupMgr>.Instance.PopupCnt());
    }

    [Theory]
    [InlineData(null, -1)]
    [InlineData("", -1)]
    [InlineData("null", -1)]
    [InlineData("abc", 0)]
    [InlineData("99999999999", 0)]
    [InlineData("42", 42)]
    public void ConvertIntAnswers(string szValue, int nExpected)
    {
        Assert.Equal(nExpected, CWLib.ConvertInt(szValue));
    }
}
