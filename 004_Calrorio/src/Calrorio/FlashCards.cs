/*
 * Runs a two-card flash card game on a book page and, when the book allows voice, lets the player
 * hold a record button so a remote pronunciation service can score a spoken attempt. Load reads
 * the JSON settings and finds the cards, sound buttons and record buttons on the page. Play
 * attaches their event handlers and Stop removes them. Flipping a card to its front reveals its
 * buttons, flipping it back hides them, and the game counts as won once both cards have been
 * shown. A repeating connection test gates the record buttons, and VoiceStatus moves from Idle to
 * Recording, then to Evaluating while the upload runs, then back to Idle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Xml;

namespace Calrorio
{
public class FlashCards : Game
{
  /// <summary>
  /// Receives the parsed scoring reply, or null when the upload failed.
  /// </summary>
  public delegate void SpeechAceCallback(SpeachaceResponse aResponse);

  /// <summary>
  /// Raised when a recording has been captured and its upload is about to start.
  /// </summary>
  public event Callback EventAnalyzingStarted;

  public event SpeechAceCallback EventSpeechAnalyzed;

  public float mFlipTime = 0.5f;

  /// <summary>
  /// Seconds between connection tests; each finished test resets the countdown to this value.
  /// </summary>
  public float mTestTime = 10f;

  /// <summary>
  /// Layer and animation names read from the game's JSON. card1 and card2 must name card layers on
  /// the page or Load stops early; text1 and text2 are the expected phrases sent with a recording
  /// from the matching card.
  /// </summary>
  [Serializable]
  public class Data
  {
    public string card1 = "";

    public string card2 = "";

    public string button1 = "";

    public string button2 = "";

    public string effect1 = "";

    public string effect2 = "";

    public string animbutton1show = "";

    public string animbutton1hide = "";

    public string animbutton2show = "";

    public string animbutton2hide = "";

    public string recbutton1 = "";

    public string recbutton2 = "";

    public string animrecbutton1show = "";

    public string animrecbutton1hide = "";

    public string animrecbutton2show = "";

    public string animrecbutton2hide = "";

    public string text1 = "";

    public string text2 = "";
  }

  /// <summary>
  /// Shape of the scoring service's JSON reply, filled by JsonUtility, so the field names must
  /// match the reply's keys exactly.
  /// </summary>
  [Serializable]
  public class SpeachaceResponse
  {
    public string status;

    public int quota_remaining;

    public TextScore text_score;

    public string version;

    public string short_message;

    public string detail_message;
  }

  [Serializable]
  public class TextScore
  {
    public string text;

    public int quality_score;

    public List<WordScore> word_score_list;

    public string fidelity_class;
  }

  [Serializable]
  public class WordScore
  {
    public string word;

    public int quality_score;

    public List<PhoneScore> phone_score_list;

    public List<SyllableScore> syllable_score_list;
  }

  [Serializable]
  public class PhoneScore
  {
    public string phone;

    public int stress_level;

    public List<int> extent;

    public float quality_score;

    public float stress_score;

    public string sound_most_like;

    public List<ChildPhone> child_phones;
  }

  [Serializable]
  public class ChildPhone
  {
    public List<int> extent;

    public float quality_score;

    public string sound_most_like;
  }

  [Serializable]
  public class SyllableScore
  {
    public int phone_count;

    public int stress_level;

    public string letters;

    public int quality_score;

    public int stress_score;

    public List<int> extent;
  }

  public enum VoiceStatus
  {
    Idle,
    RecordingCard1,
    RecordingCard2,
    EvaluatingCard1,
    EvaluatingCard2
  }

  /// <summary>
  /// Endpoint fetched by the connection test; an environment variable overrides the built-in
  /// default.
  /// </summary>
  private string mTestUrl = System.Environment.GetEnvironmentVariable("CALRORIO_CONNECTION_TEST_URL") ?? "https://content.example/editor/dontdelete.txt";

  /// <summary>
  /// Scoring endpoint; UploadAudioClip appends the key, dialect and user id as query parameters.
  /// </summary>
  private string mBaseURL = System.Environment.GetEnvironmentVariable("CALRORIO_SPEECH_SCORING_URL") ?? "https://api.speechace.co/api/scoring/text/v0.5/json";

  private string mApiKey = "YOUR_SPEECHACE_API_KEY";

  private string mDialect = "en-us";

  private string mUserId = "XYZ-ABC-99001";

  /// <summary>
  /// Requested microphone sample rate in Hz, also used as the rate of the recorded clip.
  /// </summary>
  private int mSampleRate = 16000;

  public Data mData;

  public CardLayer mCard1;

  public CardLayer mCard2;

  public Layer mButton1;

  public Layer mButton2;

  public AudioEffect mEffect1;

  public AudioEffect mEffect2;

  /// <summary>
  /// Set once the left card has been flipped to its front; it feeds both victory and the reported
  /// result.
  /// </summary>
  public bool mTappedCardLeft;

  public bool mTappedCardRight;

  public bool mIsConnected;

  public bool mIsTesting;

  /// <summary>
  /// Counts down to the next connection test. It starts at zero, so the first Update with voice
  /// allowed starts a test unless one is already running.
  /// </summary>
  private float mTestTimer;

  public AudioSource mAudioSource;

  public VoiceStatus mVoiceStatus;

  /// <summary>
  /// Seconds the record button has been held, summed in Update and used to crop the looping
  /// microphone clip.
  /// </summary>
  private float mVoiceLength;

  /// <summary>
  /// WAV bytes of the last recording, set just before the upload starts.
  /// </summary>
  private MemoryStream mRecordedAudio;

  public SpeachaceResponse mResponse;

  public Layer mVoiceButton1;

  public Layer mVoiceButton2;

  /// <summary>
  /// Built anew on each read: the base result wrapped with which of the two cards were turned face
  /// up.
  /// </summary>
  public override GamePlayResult mGamePlayResult => new FlashCardsResult(base.mGamePlayResult)
  {
    mLeftUpside = mTappedCardLeft,
    mRightUpside = mTappedCardRight
  };

  protected override void Awake()
  {
    base.Awake();
  }

  protected override void Start()
  {
    base.Start();
  }

  protected virtual void OnEnable()
  {
    // The mIsTesting check keeps a second connection test from overlapping one already running.
    if (Book.Instance.CanUseVoice && !mIsTesting)
    {
      StartCoroutine(ETestConnection());
    }
  }

  protected virtual void OnDisable()
  {
    // A running connection test or upload is stopped with the object, so allow a new one on the next enable.
    mIsTesting = false;
    if (mVoiceStatus == VoiceStatus.EvaluatingCard1 || mVoiceStatus == VoiceStatus.EvaluatingCard2)
      mVoiceStatus = VoiceStatus.Idle;
  }

  protected override void Update()
  {
    base.Update();
    if (!Book.Instance.CanUseVoice)
    {
      return;
    }
    // The timer only runs down between tests, so each new test starts mTestTime seconds after the
    // previous one ended.
    if (!mIsTesting)
    {
      mTestTimer -= Time.deltaTime;
    }
    // No test starts while recording or evaluating, so the connection state cannot change in the
    // middle of a voice attempt.
    if (!mIsTesting && mTestTimer <= 0f && mVoiceStatus == VoiceStatus.Idle)
    {
      StartCoroutine(ETestConnection());
    }
    // Syncs the record buttons with the last test result every frame; the checks only write when
    // the value differs.
    if (mIsConnected)
    {
      if ((bool)mVoiceButton1 && !mVoiceButton1.InteractionEnabled)
      {
        mVoiceButton1.InteractionEnabled = true;
      }
      if ((bool)mVoiceButton2 && !mVoiceButton2.InteractionEnabled)
      {
        mVoiceButton2.InteractionEnabled = true;
      }
    }
    else
    {
      if ((bool)mVoiceButton1 && mVoiceButton1.InteractionEnabled)
      {
        mVoiceButton1.InteractionEnabled = false;
      }
      if ((bool)mVoiceButton2 && mVoiceButton2.InteractionEnabled)
      {
        mVoiceButton2.InteractionEnabled = false;
      }
    }
    // Example: a 3.2-second hold sums to about 3.2 here, which StopRecording then uses as the crop
    // length.
    if (mVoiceStatus == VoiceStatus.RecordingCard1 || mVoiceStatus == VoiceStatus.RecordingCard2)
    {
      mVoiceLength += Time.deltaTime;
    }
  }

  protected override void OnDestroy()
  {
    if (mIsPlaying)
    {
      Stop();
    }
    base.OnDestroy();
  }

  public override void Reset()
  {
    base.Reset();
  }

  public override void Load(Page aPage, string aData, string aTypeId)
  {
    base.Load(aPage, aData, aTypeId);
    // Any name missing from the JSON keeps its empty default.
    mData = JsonUtility.FromJson<Data>(mJsonData);
    if (mData == null)
    {
      return;
    }
    mCard1 = (CardLayer)mPage.GetLayer(mData.card1);
    mCard2 = (CardLayer)mPage.GetLayer(mData.card2);
    // Without both cards, the buttons and effects stay unset; the later handlers check them for
    // null before use.
    if (mCard1 == null || mCard2 == null)
    {
      return;
    }
    mButton1 = mPage.GetLayer(mData.button1);
    if (mButton1 != null)
    {
      // Sound buttons react to a press. The record buttons below use Hold, so StartRecording and
      // StopRecording fire when a hold starts and ends.
      mButton1.InteractionType = Layer.InteractType.Press;
    }
    mButton2 = mPage.GetLayer(mData.button2);
    if (mButton2 != null)
    {
      mButton2.InteractionType = Layer.InteractType.Press;
    }
    mEffect1 = mPage.GetAudioEffect(mData.effect1);
    mEffect2 = mPage.GetAudioEffect(mData.effect2);
    if (!string.IsNullOrEmpty(mData.recbutton1))
    {
      mVoiceButton1 = mPage.GetLayer(mData.recbutton1);
      if (mVoiceButton1 != null)
      {
        mVoiceButton1.InteractionEnabled = true;
        mVoiceButton1.InteractionType = Layer.InteractType.Hold;
      }
    }
    if (!string.IsNullOrEmpty(mData.recbutton2))
    {
      mVoiceButton2 = mPage.GetLayer(mData.recbutton2);
      if (mVoiceButton2 != null)
      {
        mVoiceButton2.InteractionEnabled = true;
        mVoiceButton2.InteractionType = Layer.InteractType.Hold;
      }
    }
  }

  public void OnCard1Pressed(Layer aLayer)
  {
    if (mIsPlaying && !mIsPaused)
    {
      // The card layer does the flip; the flip-to-front and flip-to-back events it raises drive
      // everything else.
      mCard1.FlipCard();
    }
  }

  public void OnCard1FlippedToFront(Layer aLayer)
  {
    if (!mIsPlaying || mIsPaused)
    {
      return;
    }
    mTappedCardLeft = true;
    // Victory needs both cards. If the right card has not been shown yet this stays false, and
    // OnCard2FlippedToFront sets it to true once the right card is flipped.
    mVictory = mTappedCardRight;
    if ((bool)mButton1)
    {
      mButton1.Active = true;
      if (!string.IsNullOrEmpty(mData.animbutton1show))
      {
        LayerAnimation animation = mButton1.GetAnimation(mData.animbutton1show);
        if (animation != null)
        {
          mButton1.PlayAnimation(animation);
        }
      }
    }
    // The record button is shown only when the book allows voice; the sound button above does not
    // depend on that.
    if (!Book.Instance.CanUseVoice)
    {
      return;
    }
    if ((bool)mVoiceButton1)
    {
      mVoiceButton1.Active = true;
      if (!string.IsNullOrEmpty(mData.animrecbutton1show))
      {
        LayerAnimation recordAnimation = mVoiceButton1.GetAnimation(mData.animrecbutton1show);
        if (recordAnimation != null)
        {
          mVoiceButton1.PlayAnimation(recordAnimation);
        }
      }
    }
  }

  public void OnCard1FlippedToBack(Layer aLayer)
  {
    if (!mIsPlaying || mIsPaused)
    {
      return;
    }
    if ((bool)mButton1)
    {
      if (!string.IsNullOrEmpty(mData.animbutton1hide))
      {
        LayerAnimation animation = mButton1.GetAnimation(mData.animbutton1hide);
        if (animation != null)
        {
          mButton1.PlayAnimation(animation);
          // The button stays visible until the hide animation ends, and HideButton1 then
          // deactivates it.
          Invoke("HideButton1", animation.length);
        }
        else
        {
          mButton1.Active = false;
        }
      }
      else
      {
        mButton1.Active = false;
      }
    }
    if (!Book.Instance.CanUseVoice)
    {
      return;
    }
    if ((bool)mVoiceButton1)
    {
      if (!string.IsNullOrEmpty(mData.animrecbutton1hide))
      {
        LayerAnimation recordAnimation = mVoiceButton1.GetAnimation(mData.animrecbutton1hide);
        if (recordAnimation != null)
        {
          mVoiceButton1.PlayAnimation(recordAnimation);
          Invoke("HideRecButton1", recordAnimation.length);
        }
        else
        {
          mVoiceButton1.Active = false;
        }
      }
      else
      {
        mVoiceButton1.Active = false;
      }
    }
  }

  private void HideButton1()
  {
    // Runs after a delay, so it checks again that the game is still running and unpaused; if the
    // game is paused in between, the button stays active.
    if (mIsPlaying && !mIsPaused && (bool)mButton1)
    {
      mButton1.Active = false;
    }
  }

  private void HideRecButton1()
  {
    if (mIsPlaying && !mIsPaused && (bool)mVoiceButton1)
    {
      mVoiceButton1.Active = false;
    }
  }

  public void OnCard2Pressed(Layer aLayer)
  {
    if (mIsPlaying && !mIsPaused)
    {
      mCard2.FlipCard();
    }
  }

  public void OnCard2FlippedToFront(Layer aLayer)
  {
    // As with card 1, a missing button 2 does not block recording the right card as tapped.
    if (!mIsPlaying || mIsPaused)
    {
      return;
    }
    mTappedCardRight = true;
    // Mirror of card 1: the game is won once the left card has already been shown.
    mVictory = mTappedCardLeft;
    if ((bool)mButton2)
    {
      mButton2.Active = true;
      if (!string.IsNullOrEmpty(mData.animbutton2show))
      {
        LayerAnimation animation = mButton2.GetAnimation(mData.animbutton2show);
        if (animation != null)
        {
          mButton2.PlayAnimation(animation);
        }
      }
    }
    if (!Book.Instance.CanUseVoice)
    {
      return;
    }
    if ((bool)mVoiceButton2)
    {
      mVoiceButton2.Active = true;
      if (!string.IsNullOrEmpty(mData.animrecbutton2show))
      {
        LayerAnimation recordAnimation = mVoiceButton2.GetAnimation(mData.animrecbutton2show);
        if (recordAnimation != null)
        {
          mVoiceButton2.PlayAnimation(recordAnimation);
        }
      }
    }
  }

  public void OnCard2FlippedToBack(Layer aLayer)
  {
    if (!mIsPlaying || mIsPaused)
    {
      return;
    }
    if ((bool)mButton2)
    {
      if (!string.IsNullOrEmpty(mData.animbutton2hide))
      {
        LayerAnimation animation = mButton2.GetAnimation(mData.animbutton2hide);
        if (animation != null)
        {
          mButton2.PlayAnimation(animation);
          Invoke("HideButton2", animation.length);
        }
        else
        {
          mButton2.Active = false;
        }
      }
      else
      {
        mButton2.Active = false;
      }
    }
    if (!Book.Instance.CanUseVoice)
    {
      return;
    }
    if ((bool)mVoiceButton2)
    {
      if (!string.IsNullOrEmpty(mData.animrecbutton2hide))
      {
        LayerAnimation recordAnimation = mVoiceButton2.GetAnimation(mData.animrecbutton2hide);
        if (recordAnimation != null)
        {
          mVoiceButton2.PlayAnimation(recordAnimation);
          Invoke("HideRecButton2", recordAnimation.length);
        }
        else
        {
          mVoiceButton2.Active = false;
        }
      }
      else
      {
        mVoiceButton2.Active = false;
      }
    }
  }

  private void HideButton2()
  {
    if (mIsPlaying && !mIsPaused && (bool)mButton2)
    {
      mButton2.Active = false;
    }
  }

  private void HideRecButton2()
  {
    if (mIsPlaying && !mIsPaused && (bool)mVoiceButton2)
    {
      mVoiceButton2.Active = false;
    }
  }

  public void OnButton1Pressed(Layer aLayer)
  {
    if (mIsPlaying && !mIsPaused && (bool)mEffect1)
    {
      // Plays the sound tied to the left card.
      mEffect1.Play();
    }
  }

  public void OnButton2Pressed(Layer aLayer)
  {
    if (mIsPlaying && !mIsPaused && (bool)mEffect2)
    {
      mEffect2.Play();
    }
  }

  public override void Play()
  {
    base.Play();
    // Cards flip when pressed, while the sound and record buttons start hidden and appear when
    // their card shows its front.
    if ((bool)mCard1)
    {
      mCard1.InteractionType = Layer.InteractType.Press;
      mCard1.EventPressed += OnCard1Pressed;
      mCard1.EventFlippedToFront += OnCard1FlippedToFront;
      mCard1.EventFlippedToBack += OnCard1FlippedToBack;
    }
    if ((bool)mCard2)
    {
      mCard2.InteractionType = Layer.InteractType.Press;
      mCard2.EventPressed += OnCard2Pressed;
      mCard2.EventFlippedToFront += OnCard2FlippedToFront;
      mCard2.EventFlippedToBack += OnCard2FlippedToBack;
    }
    if ((bool)mButton1)
    {
      mButton1.Active = false;
      mButton1.EventPressed += OnButton1Pressed;
    }
    if ((bool)mButton2)
    {
      mButton2.Active = false;
      mButton2.EventPressed += OnButton2Pressed;
    }
    if ((bool)mVoiceButton1)
    {
      mVoiceButton1.Active = false;
      // Hold handlers are attached only if voice is allowed at the moment Play runs.
      if (Book.Instance.CanUseVoice)
      {
        mVoiceButton1.EventHoldStart += StartRecording;
        mVoiceButton1.EventHoldEnd += StopRecording;
      }
    }
    if ((bool)mVoiceButton2)
    {
      mVoiceButton2.Active = false;
      if (Book.Instance.CanUseVoice)
      {
        mVoiceButton2.EventHoldStart += StartRecording;
        mVoiceButton2.EventHoldEnd += StopRecording;
      }
    }
  }

  public override void Stop()
  {
    // Removing a handler that Play did not attach, such as the hold handlers when voice was off,
    // has no effect.
    base.Stop();
    if ((bool)mCard1)
    {
      mCard1.EventPressed -= OnCard1Pressed;
      mCard1.EventFlippedToFront -= OnCard1FlippedToFront;
      mCard1.EventFlippedToBack -= OnCard1FlippedToBack;
    }
    if ((bool)mCard2)
    {
      mCard2.EventPressed -= OnCard2Pressed;
      mCard2.EventFlippedToFront -= OnCard2FlippedToFront;
      mCard2.EventFlippedToBack -= OnCard2FlippedToBack;
    }
    if ((bool)mButton1)
    {
      mButton1.EventPressed -= OnButton1Pressed;
    }
    if ((bool)mButton2)
    {
      mButton2.EventPressed -= OnButton2Pressed;
    }
    if ((bool)mVoiceButton1)
    {
      mVoiceButton1.EventHoldStart -= StartRecording;
      mVoiceButton1.EventHoldEnd -= StopRecording;
    }
    if ((bool)mVoiceButton2)
    {
      mVoiceButton2.EventHoldStart -= StartRecording;
      mVoiceButton2.EventHoldEnd -= StopRecording;
    }
  }

  private System.Collections.IEnumerator ETestConnection()
  {
    // Marks the test as running so that OnEnable and Update do not start another one.
    mIsTesting = true;
    Debug.Log(mTestUrl);
    UnityWebRequest request = new UnityWebRequest(mTestUrl);
    yield return request.SendWebRequest();
    float elapsedTime = 0f;
    while (!request.isDone)
    {
      elapsedTime += Time.deltaTime;
      // After the send completes, this waits only while the request is still unfinished. It gives
      // up once 10 seconds have passed with less than half of the response downloaded.
      if (!(elapsedTime >= 10f) || !(request.downloadProgress < 0.5f))
      {
        yield return null;
        continue;
      }
      Debug.Log("Connection test timed out!");
      break;
    }
    mIsTesting = false;
    mTestTimer = mTestTime;
    // An unfinished request or a non-empty error counts as offline. The record buttons are updated
    // here at once instead of on the next Update.
    if (!request.isDone || (request.error != null && request.error != ""))
    {
      mIsConnected = false;
    }
    else
    {
      mIsConnected = true;
    }
    if ((bool)mVoiceButton1)
    {
      mVoiceButton1.InteractionEnabled = mIsConnected;
    }
    if ((bool)mVoiceButton2)
    {
      mVoiceButton2.InteractionEnabled = mIsConnected;
    }
  }

  private void StartRecording(Layer aLayer)
  {
    // A hold is ignored unless the game is connected and idle, so only one recording or evaluation
    // runs at a time across both buttons.
    if (mIsConnected && mVoiceStatus == VoiceStatus.Idle && (aLayer == mVoiceButton1 || aLayer == mVoiceButton2))
    {
      mVoiceStatus = ((aLayer == mVoiceButton1) ? VoiceStatus.RecordingCard1 : VoiceStatus.RecordingCard2);
      mVoiceLength = 0f;
      // Records into a looping 20-second clip at mSampleRate, which mAudioSource holds until
      // StopRecording crops it.
      mAudioSource.clip = Microphone.Start(Book.Instance.MicrophoneID, loop: true, 20, mSampleRate);
    }
  }

  private void StopRecording(Layer aLayer)
  {
    if (mVoiceStatus != VoiceStatus.RecordingCard1 && mVoiceStatus != VoiceStatus.RecordingCard2)
    {
      return;
    }
    // If the microphone stopped on its own or the connection dropped during the hold, the attempt
    // is discarded and the status returns to Idle without an upload.
    if (!Microphone.IsRecording(Book.Instance.MicrophoneID) || !mIsConnected)
    {
      Microphone.End(Book.Instance.MicrophoneID);
      mVoiceStatus = VoiceStatus.Idle;
      return;
    }
    Microphone.End(Book.Instance.MicrophoneID);
    // Trims the looping buffer to the held length so that only the spoken part is encoded as WAV.
    mAudioSource.clip = CropAudioClip(mAudioSource.clip, 0f, mVoiceLength);
    mRecordedAudio = SavWav.Save(mAudioSource.clip);
    StartCoroutine(UploadAudioClip());
  }

  /// <summary>
  /// Copies the samples between start and stop seconds into a new single-channel clip. Example: at
  /// 16000 Hz, start 0 and stop 3.2 read 51200 samples from offset 0.
  /// </summary>
  private AudioClip CropAudioClip(AudioClip clip, float start, float stop)
  {
    int frequency = clip.frequency;
    float duration = stop - start;
    int sampleCount = (int)(frequency * duration);
    AudioClip croppedClip = AudioClip.Create(clip.name + "_cropped", sampleCount, 1, frequency, stream: false);
    float[] samples = new float[sampleCount];
    clip.GetData(samples, (int)(frequency * start));
    croppedClip.SetData(samples, 0);
    return croppedClip;
  }

  private System.Collections.IEnumerator UploadAudioClip()
  {
    EventAnalyzingStarted?.Invoke();
    // The status moves from Recording to Evaluating for the same card; this picks the expected
    // text below and blocks new recordings until the end of the upload.
    mVoiceStatus = ((mVoiceStatus == VoiceStatus.RecordingCard1) ? VoiceStatus.EvaluatingCard1 : VoiceStatus.EvaluatingCard2);
    string text = ((mVoiceStatus == VoiceStatus.EvaluatingCard1) ? mData.text1 : mData.text2);
    Debug.Log("Text: " + text);
    WWWForm form = new WWWForm();
    form.AddField("text", text);
    // The form carries the expected text and the WAV bytes; the key is URL-escaped before it goes
    // into the query string.
    form.AddBinaryData("user_audio_file", mRecordedAudio.ToArray());
    string escapedKey = UnityWebRequest.EscapeURL(mApiKey);
    string url = mBaseURL + "?key=" + escapedKey + "&dialect=" + mDialect + "&user_id=" + mUserId;
    Debug.Log("URL: " + mBaseURL);
    using UnityWebRequest www = UnityWebRequest.Post(url, form);
    yield return www.SendWebRequest();
    // On failure, listeners receive null, so they must handle a missing response.
    if (www.isNetworkError || www.isHttpError)
    {
      Debug.Log(www.error);
      this.EventSpeechAnalyzed?.Invoke(null);
    }
    else
    {
      StringBuilder stringBuilder = new StringBuilder();
      foreach (KeyValuePair<string, string> responseHeader in www.GetResponseHeaders())
      {
        stringBuilder.Append(responseHeader.Key).Append(": \t[").Append(responseHeader.Value)
          .Append("]\n");
      }
      mResponse = JsonUtility.FromJson<SpeachaceResponse>(www.downloadHandler.text);
      this.EventSpeechAnalyzed?.Invoke(mResponse);
    }
    // Reached after both success and failure, which frees the record buttons for the next attempt.
    mVoiceStatus = VoiceStatus.Idle;
  }
}
}
