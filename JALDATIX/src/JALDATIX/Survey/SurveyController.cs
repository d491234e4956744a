/*
 * Runs a popup survey that steps through the current survey's questions one at a time, offering
 * two image options and then showing the vote split for them. Opening the window loads the survey
 * and its question list from the survey manager and restores saved progress from local storage,
 * discarding it if it belongs to another survey. OnSelect, OnNext and closing move a small state
 * machine between Questioning and ShowingResult. Each change is saved as JSON, so a reopened
 * window resumes at the same question and view. Result panels and bottom buttons appear on timers,
 * and finishing the last question grants the survey reward and notifies the survey manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using JALDATIX.Framework;
using JALDATIX.Framework.TimerUtil;

namespace JALDATIX.Survey
{
    public class SurveyController : UIPopWindow
    {
        public SurveyOptionItem item0;
        public SurveyOptionItem item1;
        public Text titleText;
        public Text questionText;
        public Text answeredtext;
        public Image resultBgImage;
        public Image firstPercentImage;
        public Text firstPercentText;
        public Text secondPercentText;
        public GameObject shareBtn;
        public GameObject nextBtn;
        public GameObject questionResultObj;
        public SpriteAssets questionSpriteAssets;
        public RectTransform shareTrans;
        public Animator rootAnimator;

        /// <summary>
        /// Delays in seconds, both counted from ShowSelectAnim, before the result panel and then
        /// the next/share buttons appear.
        /// </summary>
        public float ShowResultWaitTime = 0.2f;
        public float ShowBottomWaitTime = 0.3f;

        /// <summary>
        /// Questioning shows both options as buttons, and ShowingResult marks the chosen one and
        /// shows the percentage bar. SurveyOver is set when the reward is granted.
        /// </summary>
        enum Status
        {
            Questioning,
            ShowingResult,
            SurveyOver
        }   

        /// <summary>
        /// Stored by JsonUtility under LocalStorageKey.SurveyProgress. Progress is a zero-based
        /// question index. SelectedIdx is 1 or 2 after an answer, 0 on a fresh record and -1 after
        /// moving to the next question. SurveyId stays -1 until InitItemDatas stamps the current
        /// survey's id.
        /// </summary>
        [Serializable]
        class SurveyProgress
        {
            public int Progress;            
            public int SelectedIdx;
            public int SurveyId = -1;
        }
        SurveyProgress _surveyProgressData;
        
        TableSurvey _surveyData = null;        
        List<TableSurveyQuestion> _surveyQustions = null;
        /// <summary>
        /// realtimeSinceStartup when the current question was shown; OnSelect uses it to log answer
        /// time in milliseconds.
        /// </summary>
        float _questionBeginTime = 0;
        Status _currStatus;
        bool _inited = false;

        /// <summary>
        /// With no current survey the window opens without content. The animators are switched off
        /// after UpdateUi, so they run only once the timed Show callbacks or the share timer enable
        /// them again.
        /// </summary>
        protected override void OnOpened(object arg)
        {
            base.OnOpened(arg);
            InitItemDatas();
            if (_surveyData == null)
            {
                return;
            }
            UpdateUi(true);
            Singleton< LogMan >.Instance.SurveyRecord(SurveyManager.LogAction.SurveyDialogShow, "", "", "");

            nextBtn.GetComponent<Animator>().enabled = false;
            shareBtn.GetComponent<Animator>().enabled = false;
            questionResultObj.GetComponent<Animator>().enabled = false;
        }

        void InitItemDatas()
        {            
            _surveyData = Singleton< SurveyManager >.Instance.CurrSurvey;
            _surveyQustions = Singleton< SurveyManager >.Instance.Qustions;

            // A missing or empty entry means no saved progress, so a fresh record starts at
            // question 0 with no answer.
            string json = LocalStorage.GetGlobalString(LocalStorageKey.SurveyProgress, "");
            if(string.IsNullOrEmpty(json))
            {
                _surveyProgressData = new SurveyProgress();
            }
            else
            {
                // Restored progress is kept only if its SurveyId matches the current survey;
                // otherwise it is replaced by a fresh record.
                _surveyProgressData = JsonUtility.FromJson<SurveyProgress>(json);
                //不一致，重置
                if(_surveyData == null || _surveyProgressData.SurveyId != _surveyData.id)
                {
                    _surveyProgressData = new SurveyProgress();
                }
            }

            // A fresh record still has SurveyId -1, so it is stamped with the current survey's id
            // and saved at once, which lets the check above keep it on the next open.
            if(_surveyData != null && _surveyData.id != _surveyProgressData.SurveyId)
            {
                _surveyProgressData.SurveyId = _surveyData.id;                
                SaveProgress();
            }

            // An answered question (SelectedIdx 1 or 2) reopens on its result view; 0 or -1
            // reopens on the question.
            if(_surveyProgressData.Progress >= 0 && _surveyProgressData.SelectedIdx > 0)
            {
                _currStatus = Status.ShowingResult;
            }
            else
            {
                _currStatus = Status.Questioning;
            }
        }

        /// <summary>
        /// Redraws the window for the question at Progress according to _currStatus. isOpenDlg only
        /// delays the result animation by 0.3 seconds so it plays after the window opens. Nothing
        /// is drawn with no questions or with a negative Progress.
        /// </summary>
        void UpdateUi(bool isOpenDlg = false)
        {
            if( _surveyQustions == null 
                || _surveyQustions.Count == 0 
                || _surveyProgressData.Progress < 0 )
            {
                return;
            }
            // The title gets a one-based question number and the total; Progress 2 with 5
            // questions gives 3 and 5.
            titleText.text = String.Format( Singleton< LanguageManager >.Instance.GetStringByKey( EnumTextKey.UI_survey_title ) ,
                                       _surveyProgressData.Progress + 1 ,
                                       _surveyQustions.Count );
            
            TableSurveyQuestion q = _surveyQustions[_surveyProgressData.Progress];
            item0.Init( questionSpriteAssets.GetSprite( q.image0Name ) , this );
            item1.Init( questionSpriteAssets.GetSprite( q.image1Name ) , this );        

            questionText.text = Singleton< LanguageManager >.Instance.GetStringByKey( q.questionKey );
            // peopleNum and selectFirstRatio hold one entry per day, indexed by the survey
            // manager's PassedDays, so the answered count and vote split shift as days pass.
            answeredtext.text = String.Format( Singleton< LanguageManager >.Instance.GetStringByKey( EnumTextKey.UI_survey_answered ) ,
                                                q.peopleNum[Singleton< SurveyManager >.Instance.PassedDays]);
            switch ( _currStatus )
            {
                case Status.Questioning:
                    // The answer timer restarts each time a question is shown.
                    _questionBeginTime = Time.realtimeSinceStartup;
                    item0.gameObject.SetActive( true );
                    item1.gameObject.SetActive( true );
                    item0.AnimShow();
                    item1.AnimShow();
                    questionResultObj.gameObject.SetActive(false);
                    questionResultObj.GetComponent<Animator>().enabled = false;
                    nextBtn.gameObject.SetActive( false );
                    nextBtn.GetComponent<Animator>().enabled = false;
                    shareBtn.GetComponent<Animator>().enabled = false;
                    shareBtn.SetActive(false);
                    // The lambda tests shareBtn because the window may be destroyed before the
                    // 0.75 second timer fires.
                    JALDATIX.Framework.TimerUtil.Timer.Start(0.75f, () => {
                        if (shareBtn)
                        {
                            shareBtn.SetActive(false);
                            shareBtn.GetComponent<Animator>().enabled = true;
                        }
                    });
                    break;
                case Status.ShowingResult:
                    item0.HideBtn();
                    item1.HideBtn();
                    
                    // The first-choice bar takes its share of the background width and is centred
                    // so its left edge meets the background's. The second label is centred in the
                    // remaining span. With fullW 400 and fp 0.3: firstW is 120, the bar's x is
                    // -140, and the second text's x is 140 - 80 = 60, the middle of -80 to 200.
                    float fullW = resultBgImage.rectTransform.sizeDelta.x;
                    float fp = q.selectFirstRatio[Singleton< SurveyManager >.Instance.PassedDays];
                    float firstW = fullW * fp;
                    UIUtils.SetWidth( firstPercentImage.rectTransform, firstW );
                    UIUtils.SetLocalPositionX( firstPercentImage.rectTransform, -fullW / 2 + firstW / 2 );
                    UIUtils.SetLocalPositionX( secondPercentText.GetComponent<RectTransform>(), (fullW - firstW) / 2 + ( firstW - fullW / 2 ) );

                    // Each percentage is rounded on its own; fp 0.3 gives 30% and 70%.
                    firstPercentText.text = Mathf.RoundToInt(fp * 100 ).ToString() + "%";
                    secondPercentText.text = Mathf.RoundToInt( 100 - fp * 100 ).ToString() + "%";
                    questionResultObj.SetActive( false );
                    nextBtn.SetActive( false );
                    shareBtn.SetActive( false );
                    if(isOpenDlg)
                    {
                        JALDATIX.Framework.TimerUtil.Timer.Start( 0.3f, ShowSelectAnim );
                    }
                    else
                    {
                        ShowSelectAnim();
                    }    
                    break;
            }
        }

        /// <summary>
        /// Marks the chosen option at once, then schedules the result panel and the bottom buttons.
        /// Both delays run from this call, so ShowBottomWaitTime is the total wait, not a wait
        /// added after ShowResultWaitTime.
        /// </summary>
        void ShowSelectAnim()
        {
            ShowChooseImage();   
            //转场动画等待时间
            JALDATIX.Framework.TimerUtil.Timer.Start(ShowResultWaitTime, ShowResultObj);
            //转场动画等待时间
            JALDATIX.Framework.TimerUtil.Timer.Start(ShowBottomWaitTime, ShowBottomBtns);
        }

        void ShowChooseImage()
        {
            if(item0 && item1)
            {
                // SelectedIdx 1 marks item0 and 2 marks item1; 0 or -1 marks neither.
                item0.SetSelected( _surveyProgressData.SelectedIdx == 1 );
                item1.SetSelected( _surveyProgressData.SelectedIdx == 2 );
            }
        }

        /// <summary>
        /// This and ShowBottomBtns run from timers and check their objects first, since the window
        /// may be gone when they fire.
        /// </summary>
        void ShowResultObj()
        {
            if(questionResultObj)
            {
                questionResultObj.gameObject.SetActive( true );
                questionResultObj.GetComponent<Animator>().enabled = true;
            }            
        }

        void ShowBottomBtns()
        {
            if(nextBtn && shareBtn)
            {
                nextBtn.gameObject.SetActive( true );
                nextBtn.GetComponent<Animator>().enabled = true;
                shareBtn.gameObject.SetActive(false);
                shareBtn.gameObject.SetActive( true );
                shareBtn.GetComponent<Animator>().enabled = true;
            }            
        }

        /// <summary>
        /// Called by an option item when the player picks it. item0 counts as choice 1 and any
        /// other item as choice 2. The answer and its time in milliseconds are logged against the
        /// question id and saved, then the view is redrawn as a result.
        /// </summary>
        public void OnSelect(SurveyOptionItem item)
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
			_currStatus = Status.ShowingResult;
            int timeCost = (int)( ( Time.realtimeSinceStartup - _questionBeginTime ) * 1000 );
            int choice = item == item0 ? 1 : 2;                                    
            Singleton< LogMan >.Instance.SurveyRecord(SurveyManager.LogAction.ChooseAnswer, 
                                                        _surveyQustions[_surveyProgressData.Progress].id.ToString(),
                                                        choice.ToString(),
                                                        timeCost.ToString());
            
            _surveyProgressData.SelectedIdx = choice;
            SaveProgress();
            UpdateUi();
        }

        public void OnNext()
        {
            SingletonPersistent< SoundManager >.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
            // On the last question the reward is granted and the window closes. Otherwise Progress
            // advances and SelectedIdx becomes -1, so a reopen shows the new question unanswered.
            // Progress is saved either way, so after finishing, the saved record stays on the last
            // question.
            if( _surveyProgressData.Progress >= _surveyQustions.Count - 1 )
            {
                SurveyFinished();
                Close();
            }
            else
            {
                _surveyProgressData.Progress++;
                _surveyProgressData.SelectedIdx = -1;
                _currStatus = Status.Questioning;
                UpdateUi();
            }          
            SaveProgress();
        }        

        void SurveyFinished()
        {
            _currStatus = Status.SurveyOver;
            // SurveyFinished needs _surveyData to be set, since the reward id is read from it.
            GameUtils.ShowReward(_surveyData.rewardId, "survey_reward");

            Singleton< LogMan >.Instance.SurveyRecord(SurveyManager.LogAction.GetReward, "", "", "");
            Singleton< SurveyManager >.Instance.FinishSurvey();            
        }

        /// <summary>
        /// Opens the share window on top and passes it a new copy of shareTrans's object, leaving
        /// this window's own object in place.
        /// </summary>
        public void OnShare()
        {
            SingletonPersistent< SoundManager >.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
            Singleton< UIManager >.Instance.OpenTopWindow( "share/Prefabs/share_question_naire", (obj) =>
            {
                ShareSurveyController ss = obj.GetComponent<ShareSurveyController>();
                if(ss != null && shareTrans != null)
                {
                    GameObject go = GameObject.Instantiate(shareTrans.gameObject);
                    ss.Share(go.transform);
                }                
            } );
        }

        void SaveProgress()
        {
            string json = JsonUtility.ToJson(_surveyProgressData);            
            LocalStorage.SetGlobalString(LocalStorageKey.SurveyProgress, json);
        }

        /// <summary>
        /// Closing after the last question has been answered also counts as finishing, so the
        /// reward is granted even without pressing the next button.
        /// </summary>
        protected override void OnBtnClose()
        {
            base.OnBtnClose();
            if( _surveyProgressData.Progress >= _surveyQustions.Count - 1
                && _surveyProgressData.SelectedIdx > 0)
            {
                SurveyFinished();                
            }
        }
    }
}
