/*
 * Runs the title screen menu. Pointer streams on the menu texts set selectionIndex, and UpdateMenu
 * repaints the texts from it. A press and release calls Select, which starts a new game (asking
 * first if a save exists) or continues the saved one. StartGame runs once, guarded by started. It
 * changes scene and disposes the menu and dialog subscriptions. All yes/no dialogs share one
 * ConfirmationPanel and the confirmationSubs set, which is cleared whenever a dialog is opened or
 * answered.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

public class Title : MonoBehaviour
{
    [SerializeField] private Image title;

    [SerializeField] private GameObject HGroup;
    [SerializeField] private GameObject HGroupDividerPrefab;
    [SerializeField] private TextMeshProUGUI newGameText;
    [SerializeField] private TextMeshProUGUI continueGameText;
    [SerializeField] private TextMeshProUGUI buyNowText;
    [SerializeField] private TextMeshProUGUI settingsText;
    [SerializeField] private TextMeshProUGUI copyright;
    [SerializeField] private TextMeshProUGUI copyrightNorreLor;

    [SerializeField] private LanguageSelectButton selectLanguageButton;
    [SerializeField] private LanguageSelectPanel languageSelectPanel;
    [SerializeField] private SettingsPanel settingsPanel;
    [SerializeField] private ConfirmationPanel confirmationPanel;

    [SerializeField] private IconButton upsyncButton;
    [SerializeField] private IconButton downsyncButton;
    /// <summary>
    /// Both start as Unavailable, the enum's zero value.
    /// </summary>
    private CloudButtonState upsyncButtonState;
    private CloudButtonState downsyncButtonState;
    [SerializeField] private IconButton infoButton;

    /// <summary>
    /// Menu order; positions here are the values of selectionIndex.
    /// </summary>
    private IList<TextMeshProUGUI> texts = new List<TextMeshProUGUI>();
    /// <summary>
    /// -1 means nothing is selected.
    /// </summary>
    private int selectionIndex = -1;
    /// <summary>
    /// Once true, Select, StartGame, Back handling and press releases all do nothing.
    /// </summary>
    private bool started = false;

    [SerializeField] private TitleCloudPanel titleCloudPanel;
    /// <summary>
    /// Indexed by CloudButtonState cast to int.
    /// </summary>
    private Sprite[] cloudButtonSprites;

    /// <summary>
    /// Menu pointer subscriptions, disposed in StartGame.
    /// </summary>
    private CompositeDisposable subs = new CompositeDisposable();
    /// <summary>
    /// Subscriptions of the open dialog only, kept apart from subs so ShowConfirmationPanel can
    /// clear them without touching the menu.
    /// </summary>
    private CompositeDisposable confirmationSubs = new CompositeDisposable();

    private void Awake ()
    {
        title.sprite = LocalizationManager.instance.GetTitleSprite(LocalizationManager.instance.currentLanguage);
    }

	private void Start ()
	{   
        // Sized by Max so that every real state is a valid index.
        cloudButtonSprites = new Sprite[(int)CloudButtonState.Max];
        cloudButtonSprites[(int)CloudButtonState.Unavailable] = SpriteLoader.Get("Sprites/ui_undithered", "UI_icloud_none");
        cloudButtonSprites[(int)CloudButtonState.Loading] = SpriteLoader.Get("Sprites/ui_undithered", "UI_icloud_loading");        
        cloudButtonSprites[(int)CloudButtonState.Done] = SpriteLoader.Get("Sprites/ui_undithered", "UI_icloud_done");
        cloudButtonSprites[(int)CloudButtonState.Error] = SpriteLoader.Get("Sprites/ui_undithered", "UI_icloud_error");

        // Buy-now and settings are hidden and never added to texts, so they can never be selected.
        buyNowText.gameObject.SetActive(false);
        settingsText.gameObject.SetActive(false);

        texts.Add(newGameText);
        texts.Add(continueGameText);

        for (var i = 0; i < texts.Count; i++)
        {
            TextMeshProUGUI t = texts[i];
            
            // The index is passed as subscription state so each handler keeps its own value
            // instead of capturing the shared loop variable.
            t.OnPointerEnterAsObservable().SubscribeWithState(i, (e, idx) => {
                UpdateSelection(idx);
            }).AddTo(subs);

            t.OnPointerExitAsObservable().SubscribeWithState(i, (e, idx) => {
                // Resetting first makes UpdateSelection see no change, so leaving a text plays no
                // select sound.
                selectionIndex = -1;
                UpdateSelection(selectionIndex);
            }).AddTo(subs);

            t.OnPointerDownAsObservable().SubscribeWithState2(i, t, (e, idx, txt) => {
                // The text shrinks while pressed. The inner subscription takes one release only,
                // restores the scale and calls Select, which acts on whatever is selected at that
                // moment. If the pointer left first, the selection is -1 and nothing happens.
                txt.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                txt.OnPointerUpAsObservable()
                .Where(_ => {
                    return !started;
                }).Take(1)
                .Subscribe(e2 => {
                    txt.transform.localScale = Vector3.one;
                    this.Select();
                });
            }).AddTo(subs);
        }

        // Walks down to index 1. It reads each text's current sibling index and puts a divider
        // there, which pushes the text one place right, so a divider sits before every text but
        // the first.
        for(int i = texts.Count - 1; i > 0; i--){
            int siblingIndex = texts[i].transform.GetSiblingIndex();
            GameObject divider = GameObject.Instantiate(HGroupDividerPrefab, HGroup.transform) as GameObject;
            divider.transform.SetSiblingIndex(siblingIndex);
        }

        // First paint with -1: no highlight, and no select sound because the index does not
        // change.
        UpdateSelection(selectionIndex);

        Game.instance.audioManager.PlayMusic(SoundEffect.OverworldMusic);

        copyright.gameObject.SetActive(true);
        copyrightNorreLor.gameObject.SetActive(false);

        selectLanguageButton.SetCountrySprite(LocalizationManager.instance.currentLanguageGlyph);
        selectLanguageButton.OnButtonPress += OnSelectLanguage;

        languageSelectPanel.OnLanguageSelected += OnLanguageSelected;

        settingsPanel.Hide();
        languageSelectPanel.Hide();

        // Back closes the language panel if it is open, leaves an open dialog to take it as no,
        // and otherwise asks whether to quit. It is ignored once the game has started.
        Game.gameStream
        .EventsOfType<AndroidAction>()
        .Where(a => a.type == AndroidAction.ActionType.BACK && !started)
        .Subscribe(a => {
            if (languageSelectPanel.gameObject.activeInHierarchy)
            {
                languageSelectPanel.Hide();
                return;
            }

            if (confirmationPanel.gameObject.activeInHierarchy)
            {
                return;
            }

            ShowExitConfirmation();
        })
        .AddTo(this);

        // The cloud and info buttons start hidden, and their press handlers are only ever removed
        // here, in StartGame.
        infoButton.gameObject.SetActive(false);
        upsyncButton.gameObject.SetActive(false);
        downsyncButton.gameObject.SetActive(false);
	}

    /// <summary>
    /// Plays the select sound only when the index changes, but always repaints.
    /// </summary>
    private void UpdateSelection(int index)
    {
        if(selectionIndex != index)
        {
            selectionIndex = index;
            Game.instance.audioManager.PlayButtonSelect();
        }

        UpdateMenu();
    }

    public void UpdateMenu()
    {
        for(var i = 0; i < texts.Count; i++)
        {
            // With no save, continue is grey and is skipped, so hovering it neither highlights nor
            // scales it.
            if (texts[i] == continueGameText && !Game.instance.saveManager.HasSavedGame())
            {
                texts[i].color = Color.gray;
                continue;
            }
            texts[i].color = Game.instance.staticGameData.values.typography.lightBrownTextColor; 

            if(i == selectionIndex)
            {
                texts[i].color = Game.instance.staticGameData.values.typography.goldTextColor;
                // Each repaint starts a new 0.2 s scale tween: 1.25 with an ease-out for the
                // selected text and 1 for the others.
                texts[i].transform.DOScale(1.25f, .2f).SetEase(Ease.OutExpo);
            }
            else
            {
                texts[i].transform.DOScale(1f, .2f).SetEase(Ease.Linear);
            }
        }
    }

    private void Select()
    {
        if (started)
        {
            return;
        }

        if (selectionIndex < 0)
        {
            return;
        } 

        // A new game resets the save, so an existing save must be confirmed first.
        if (texts[selectionIndex] == newGameText)
        {
            if (Game.instance.saveManager.HasSavedGame())
            {
                ShowNewGameConfirmation();
            }
            else
            {
                StartNewGame();
            }     
        }
        else if (texts[selectionIndex] == buyNowText)
        {
            
        }
        else if (texts[selectionIndex] == continueGameText && Game.instance.saveManager.HasSavedGame())
        {
            Game.instance.saveManager.LoadSavedGame();
            StartGame();
        }
    }

    private void StartNewGame()
    {
        // Reset comes before the backup and StartGame. StartGame then reads IsSavedGame to choose
        // between the world map and the intro cutscene.
        Game.instance.saveManager.Reset();
        Game.instance.saveManager.BackupLastSave();
        StartGame();
    }

    /// <summary>
    /// Also called from TitleAnimation; the started flag makes every call after the first do
    /// nothing.
    /// </summary>
    public void StartGame()
    {
        if(started)
        {
            return;
        }
        started = true;

        Game.instance.DisableCursor();

        Game.instance.audioManager.StopMusic(0f);
        Game.instance.audioManager.PlayEffect("sfx_start_game");
        if(Game.instance.saveManager.IsSavedGame)
        {
            Game.instance.sceneManager.ChangeScene(GardaroConstants.MainWorldMap, Color.white);
        }
        else
        {
            Game.instance.sceneManager.ChangeScene("Cutscene_Intro", Color.white);
        }

        // Disposing ends the pointer handlers and any open dialog's answers.
        subs.Dispose();
        confirmationSubs.Dispose();
        infoButton.OnButtonPress -= InfoButton_OnButtonPress;
        downsyncButton.OnButtonPress -= DownsyncButton_OnButtonPress;
        upsyncButton.OnButtonPress -= UpsyncButton_OnButtonPress;
        // Stops the endless loading spin tweens started by the SetState methods.
        downsyncButton.icon.transform.DOKill();
        upsyncButton.icon.transform.DOKill();
    }

    public void OnTitleAppeared()
    {
        
    }

    private void OnSelectLanguage(LanguageSelectButton btn)
    {
        languageSelectPanel.ShowCloseButton(true);
        languageSelectPanel.Show();
        Game.instance.audioManager.PlayButtonPress(false);
    }

    private void OnLanguageSelected(string languageCode)
    {
        Game.instance.audioManager.PlayButtonPress(true);
        languageSelectPanel.Hide();
        LocalizationManager.instance.SetLanguage(languageCode);
        selectLanguageButton.SetCountrySprite(LocalizationManager.instance.currentLanguageGlyph);
        // The title image is swapped to the chosen language; the menu texts are not changed here.
        title.sprite = LocalizationManager.instance.GetTitleSprite(languageCode);
    }

    private void ShowNewGameConfirmation()
    {
        Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
        ShowConfirmationPanel(
            LocalizationManager.instance.GetString(StringKey.TITLESCENE_01),
            LocalizationManager.instance.GetString(StringKey.GNR_CONFIRMATION),
            () => {
                StartNewGame();
            }
            , () => {
                Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
            });
    }

    private void ShowExitConfirmation()
    {
        Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
        ShowConfirmationPanel(
            LocalizationManager.instance.GetString(StringKey.SYS_QUIT_GAME),
            LocalizationManager.instance.GetString(StringKey.GNR_CONFIRMATION),
            () => {
                Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
                Application.Quit();
            }
            , () => {
                Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
            });
    }

    private void DownsyncButton_OnButtonPress()
    {
        // Presses are ignored while a download is in progress.
        if(downsyncButtonState == CloudButtonState.Loading)
        {
            return;
        }

        Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
        ShowConfirmationPanel(
            LocalizationManager.instance.GetString(StringKey.GNR_DOWNLOAD),
            LocalizationManager.instance.GetString(StringKey.GNR_CONFIRMATION),
            () => {
                Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
                Game.instance.saveManager.DownloadSavedGame();
            }
            , () => {
                Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
            });
    }

    private void DownsyncButton_SetState(CloudButtonState state)
    {
        // Repeating the current state does nothing, so an ongoing spin is not restarted.
        if(downsyncButtonState == state)
        {
            return;
        }
        downsyncButtonState = state;

        // The old spin is killed and the rotation zeroed before the new sprite is set, so a
        // non-loading icon never stays tilted.
        downsyncButton.icon.transform.DOKill();
        downsyncButton.icon.transform.localEulerAngles = Vector3.zero;
        downsyncButton.icon.sprite = cloudButtonSprites[(int)state];
        downsyncButton.icon.SetNativeSize();
        if(state == CloudButtonState.Loading)
        {
            // Adds -360° every second on a loop with no end (SetLoops(-1)) until the next state
            // change kills it.
            downsyncButton.icon.transform.DOLocalRotate(new Vector3(0f,0f,-360f), 1f, RotateMode.LocalAxisAdd).SetLoops(-1);
        }
    }

    private void UpsyncButton_OnButtonPress()
    {
        if(upsyncButtonState == CloudButtonState.Loading)
        {
            return;
        }

        Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
        ShowConfirmationPanel(
            LocalizationManager.instance.GetString(StringKey.GNR_UPLOAD),
            LocalizationManager.instance.GetString(StringKey.GNR_CONFIRMATION),
            () => {
                Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
                Game.instance.saveManager.UploadSavedGame();
            }
            , () => {
                Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
            });
    }

    private void UpsyncButton_SetState(CloudButtonState state)
    {
        if(upsyncButtonState == state)
        {
            return;
        }
        upsyncButtonState = state;

        upsyncButton.icon.transform.DOKill();
        upsyncButton.icon.transform.localEulerAngles = Vector3.zero;
        upsyncButton.icon.sprite = cloudButtonSprites[(int)state];
        upsyncButton.icon.SetNativeSize();
        if(state == CloudButtonState.Loading)
        {
            upsyncButton.icon.transform.DOLocalRotate(new Vector3(0f,0f,-360f), 1f, RotateMode.LocalAxisAdd).SetLoops(-1);
        }
    }


    private void InfoButton_OnButtonPress()
    {
        Game.instance.audioManager.PlayEffect(SoundEffect.ButtonPress);
        Application.OpenURL(GardaroConstants.iCloudHelpURL);
    }

    /// <summary>
    /// Yes comes from a UI_YES player action. No comes from UI_NO or the Android Back key. Clearing
    /// confirmationSubs first drops any earlier dialog's handlers, so only the newest dialog
    /// answers. Each handler hides the panel and clears both subscriptions before it runs its
    /// callback, so a dialog is answered at most once and the callback may open another one.
    /// </summary>
    public void ShowConfirmationPanel(string title, string confirmation, Action onYes, Action onNo)
    {
        confirmationPanel.SetData(title, confirmation, ConfirmationPanel.Buttons.YES_NO);
        confirmationPanel.Show();

        IObservable<PlayerAction> onSelectYes = Game.gameStream
        .EventsOfType<PlayerAction>()
        .Where(a => a.type == PlayerAction.ActionType.UI_YES);

        IObservable<Unit> onSelectNo = Game.gameStream
        .EventsOfType<PlayerAction>()
        .Where(pa => pa.type == PlayerAction.ActionType.UI_NO)
        .AsUnitObservable()
        .Merge(
            Game.gameStream
            .EventsOfType<AndroidAction>()
            .Where(a => a.type == AndroidAction.ActionType.BACK)
            .AsUnitObservable()
        );

        confirmationSubs.Clear();
        onSelectYes.Subscribe(a => {
            confirmationPanel.Hide();
            confirmationSubs.Clear();
            if(onYes != null)
            {
                onYes();
            }
        })
        .AddTo(confirmationSubs);

        onSelectNo.Subscribe(a => {
            confirmationPanel.Hide();
            confirmationSubs.Clear();
            if(onNo != null)
            {
                onNo();
            }
        })
        .AddTo(confirmationSubs);
    }

    /// <summary>
    /// Max is only the number of real states, used to size cloudButtonSprites.
    /// </summary>
    private enum CloudButtonState
    {
        Unavailable,
        Loading,
        Done, 
        Error,
        Max
    }
}
