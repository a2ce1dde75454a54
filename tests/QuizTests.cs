/*
 * Plays the fun literacy quiz and checks its win popup. The quiz test works out which question is
 * being asked by matching the tips picture to an answer not yet asked. It tries a wrong word, then
 * the right one, and checks that the picture paired with that answer flies to the answer's end
 * position. The other tests open the win popup directly to check its buttons, and check that
 * shuffling answers keeps each answer with its picture.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuizTests
{
    static bool Enabled(string word) => App.Find(word).GetComponent<Button>().interactable;

    [Fact]
    public void QuizTakesRightAnswersOnlyFliesEachAnswersPictureAndEndsInWinWithPoints()
    {
        App.Home();
        UIManager.Instance.ShowUI(UIMenu.MainUI);
        App.Frames(3);
        App.Click("btnQWSZ");
        // the free lesson (child 0 is the list's heading)
        App.Find("InterestingLiteracyUI(Clone)/container").transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
        LiteracyContentData data = GlobalConfig.Instance.GetLiteracyContentData("1");
        // Pairs each answer with the picture at the same index. The pairs are taken before the
        // quiz starts, so the check below survives any later reorder.
        var pictures = data.answerDataList.Select((a, i) => (a, data.correctPicList[i])).ToDictionary(p => p.a, p => p.Item2);
        App.Until(() => App.Active("LiteracyContentUI(Clone)"));
        App.Click("Word_0"); // while the girl slides in and talks, before any question: ignored
        Assert.True(Enabled("Word_0"));

        Image tips = App.Find("tipsObject/tips").GetComponent<Image>();
        Transform images = App.Find("imagesParent").transform;
        var asked = new List<AnswerData>();
        for (int q = 0; q < data.answerDataList.Count; q++)
        {
            AnswerData answer = null;
            // Each question is found by its tips sprite. Excluding answers already asked keeps a
            // repeated picture from matching an earlier question.
            App.Until(() => (answer = data.answerDataList.Except(asked).FirstOrDefault(a => a.pictureData.picture == tips.sprite)) != null);
            asked.Add(answer);
            if (q == 0) // unanswered, the question video plays to its end and the explanation follows
                App.Until(() => answer.smAudioData.audioSource.isPlaying, 20);
            // Word_3 is pressed as the wrong choice. Because it must stay enabled afterwards,
            // lesson 1 cannot have 3 as a correct index.
            App.Click("Word_3");
            Assert.True(Enabled("Word_3") && Enabled("Word_" + answer.correct));
            App.Click("Word_" + answer.correct);
            // The right answer disables its word, and 25 frames later exactly one image sits at
            // the answer's endPos.
            Assert.False(Enabled("Word_" + answer.correct));
            App.Frames(25);
            // Positions are compared through ToString, which rounds Vector3 components, so small
            // float differences after the flight still match.
            Transform flown = Enumerable.Range(0, images.childCount).Select(images.GetChild).Single(t => t.localPosition.ToString() == answer.endPos.ToString());
            Assert.Same(pictures[answer].picture, flown.GetComponent<Image>().sprite);
        }
        App.Until(() => App.Active("PopupLiteracyContentWin(Clone)"));
        // The win popup shows +15, and a guest who started at zero ends with 15 points.
        Assert.Equal("+15", App.Text("txtJiFen"));
        Assert.Equal(15, UsersManager.Instance.point);
    }

    [Theory]
    [InlineData("1", "btnReplay", "1")]
    [InlineData("1", "btnContinue", "2")]
    [InlineData("2", "btnContinue", "InterestingLiteracyUI(Clone)")]
    [InlineData("1", "btnPractice", "CopybookPracticeUI(Clone)")]
    public void WinPopupReplaysGoesOnOrOpensPractice(string lesson, string button, string next)
    {
        App.Home();
        UIManager.Instance.ShowPopupUI(PopupUI.PopupLiteracyContentWin).GetComponent<PopupLiteracyContentWin>()
            .InitData(GlobalConfig.Instance.GetLiteracyContentData(lesson));
        App.Click(button);
        Assert.False(App.Active("PopupLiteracyContentWin(Clone)"));
        // When next names a screen rather than a lesson id, the lookup returns null and that
        // screen must be active. This is how continuing from the last lesson is shown to return to
        // the list.
        LiteracyContentData data = GlobalConfig.Instance.GetLiteracyContentData(next);
        if (data == null)
        {
            Assert.True(App.Active(next));
            return;
        }
        App.Until(() => App.Active("LiteracyContentUI(Clone)"));
        // An opened lesson shows its own background and one image per correct picture.
        Assert.Same(data.bgPicture.picture, App.Find("backGroundImage").GetComponent<Image>().sprite);
        Assert.Equal(data.correctPicList.Count, App.Find("imagesParent").transform.childCount);
    }

    [Fact]
    public void ShuffledAnswersKeepTheirPictures()
    {
        App.Home();
        LiteracyContentData data = GlobalConfig.Instance.GetLiteracyContentData("1");
        List<AnswerData> order = data.answerDataList.ToList();
        var pictures = order.Select((a, i) => (a, data.correctPicList[i])).ToDictionary(p => p.a, p => p.Item2);
        bool moved = false;
        // Twenty shuffles: each must keep every answer at the same index as its picture, and at
        // least one must change the order.
        for (int round = 0; round < 20; round++)
        {
            data.RandomAnswerList();
            for (int i = 0; i < order.Count; i++)
                Assert.Same(pictures[data.answerDataList[i]], data.correctPicList[i]);
            moved |= !order.SequenceEqual(data.answerDataList);
        }
        Assert.True(moved);
    }
}
