/// <summary>
/// 界面, 名字即 Resources/Prefabs/UI 下的预制体名
/// </summary>
public enum UIMenu {
	/// <summary>
	/// AppMain shows this one first, after the managers are initialized. The host's `open NAME`
	/// accepts any of these names.
	/// </summary>
	LoadingUI,
	MainUI,
	PictureLiteracyUI,
	WatchItemAdsUI,
	CopybookPracticeUI,
	InterestingLiteracyUI,
	LiteracyContentUI,
	WatchAnimationUI,
	AnimationContentUI,
	SettingUI,
	HistoryUI,
	QRCodeUI
}

/// <summary>
/// 弹窗, 名字即 Resources/Prefabs/PopupUI 下的预制体名
/// </summary>
public enum PopupUI {
	/// <summary>
	/// `open` in the host tries UIMenu names before these, so a name in both enums would open the
	/// menu. No name is in both now.
	/// </summary>
	PopupAdsImage,
	PopupBuyItem,
	PopupCopybookPractice,
	PopupExchangeRuleUI,
	PopupGoToLearn,
	PopupGuideToVIP,
	PopupJiFenUI,
	PopupLiteracyContentWin,
	PopupLoadingAsset,
	PopupMessage,
	PopupOrderListUI,
	PopupParentalVerification,
	PopupPointUI,
	PopupSharePage,
	PopupSubmitAddress,
	PopupUserRuleUI,
	PopupVipPage,
	PopupWordAds
}

/// <summary>
/// 音效, 名字即 Resources/Audios 下的预制体名
/// </summary>
public enum Audio {
	Animation,
	Answer,
	Bamaajies,
	Clever,
	Comeon,
	Flashcards,
	Incorrect,
	Indexwelcome,
	Plusstar1,
	Plusstar2,
	Songka,
	Txa,
	Unlock,
	Win,
	Xiaoxieyixie,
	Yougood1,
	Yougood2
}

public enum EventSignal {
	AnmationContentIndex,
	ContinuePlayVideo,
	PausePlayVideo,
	NeedLogin,
	Share
}
