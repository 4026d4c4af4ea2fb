using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

#if UNITY_PURCHASING
using UnityEngine.Purchasing;
#endif

public class SceneHolder : MonoBehaviour
{
    [Header("*********ALL Starts From here*********")]
    [Header("Buttons")]
    public AnimationCurveBehaviour PlayButton;
    public Animator PlayButtonAnimator;
    public AnimationCurveBehaviour ReturnToStartButton;
    public AnimationCurveBehaviour ShopButton;
    public AnimationCurveBehaviour RightButtons;
    public AnimationCurveBehaviour LeftButtons;
    public AnimationCurveBehaviour SceneCoins;

    public ShopManager ShopManager;
    public MenuBasket Basket;
    public FarmManager FarmManager;
    public Fade Fade;

 

    public List<SceneHolderItem> Scenes;

    [Space(30)]
    public CameraManager CameraManager;

    public GameObject ReturnButton;
    public GameObject MainScene;
    public GameObject StartSceneButton;

    public bool IsRandomScene;

    public int LoadSceneIndex;
    
    public Transform CoinsMovePosition;

    private SceneHolderItem _currentScene;

    public SceneHolderItem CurrentScene
    {
        get { return _currentScene; }
        set { _currentScene = value; }
    }

    private SceneHolderItem _previousScene;

    private int _currentIndex;

    public bool IsMenuScene;

    public AnimationCurveBehaviour Coin;

    private void Awake()
    {
        if (IsRandomScene)
        {
            LoadSceneIndex = Random.Range(0, Scenes.Count);
        }

        SetSceneByIndex();
        
        ShopManager.CurrentCoins = PlayerPrefs.GetInt("Coins", 0);
        ShopManager.gameObject.SetActive(false);
        ShopManager.UpdateCoins();
    }

    void Start()
    {

        GameManager.Instance.PlaySound(SoundType.Background, "StartScene");
        if (YManager.Create())
        {
            YPurchaseBridge.Create();
            YFirebase.Init();
        }

    }

    public void SetSceneByIndex()
    {
        _currentIndex = LoadSceneIndex;
        CurrentScene = Scenes[LoadSceneIndex];
    }

    public void ActivateCharacter()
    {
        if (CurrentScene == null)
        {
            return;
        }
        CurrentScene.Character.Move(CharacterMove.NextLevel);
    }

    public void SetRandomScene()
    {
        _currentIndex = Random.Range(0, Scenes.Count);
        CurrentScene = Scenes[_currentIndex];
    }
    

    public void SetNextScene()
    {
        _currentIndex++;

        if (_currentIndex >= Scenes.Count)
        {
            _currentIndex = 0;
        }

        CurrentScene = Scenes[_currentIndex];
        Debug.Log(string.Format("Set scene {0}", CurrentScene.Scene.name));
        ActivateCharacter();
    }

    public void OpenScene()
    {
        OpenScene(_currentIndex);
    }

    


    public void OpenScene(ShopItemType type)
    {
        ShopManager.Close();
        // Close blocks input for its animation, which would make OpenScene(index) refuse the scene.
        GameManager.UnblockInput();

        SceneHolderItem newScene = Scenes.FirstOrDefault(x => x.Type == type);
        _currentIndex = Scenes.IndexOf(newScene);
        _previousScene = CurrentScene;
        CurrentScene = newScene;
        OpenScene(_currentIndex);
    }

    public void LevelDone()
    {
        GameManager.BlockInput();
            StartCoroutine(Fade.BeginFade(() => { StartCoroutine(_LeveDone()); }, null));

    }

    IEnumerator _LeveDone()
    {
        print("Reklama");
        

        GameManager.BlockInputForTime(8);
        OpenMainScene();
        ActivateCharacter();
        ReturnToStartButton.StartAnimate();
        ShopButton.StartAnimate();
        SceneCoins.Revert();

        yield return new WaitForSeconds(1.5f);
        Basket.SetItem(CurrentScene.Type);
        Basket.gameObject.SetActive(true);
        var position = CurrentScene.Character.BasketPosition;
        Basket.SetParent(position.parent);
        Basket.StartMove(position.position.x, position.position.y, position.position.z);
        GameManager.Instance.PlayFarmSound("BasketLeft", 2);
        yield return new WaitForSeconds(1.5f);
        Vector3 coinPosition = CurrentScene.Character.Transform.position;
        SpawnCoin(coinPosition);
        yield return new WaitForSeconds(0.5f);
        GameManager.Instance.PlayFarmSound("GainCoins", 3);
        SpawnCoin(coinPosition);
        yield return new WaitForSeconds(0.5f);
        GameManager.Instance.PlayFarmSound("GainCoins", 3);
        SpawnCoin(coinPosition);
        yield return new WaitForSeconds(0.5f);
        GameManager.Instance.PlayFarmSound("GainCoins", 3);
        ShopManager.AddCoins(CurrentScene.GetReward());
        CurrentScene.Character.HideCloud();

        yield return new WaitForSeconds(2f);
        CurrentScene.Character.Move(CharacterMove.End);
        yield return new WaitForSeconds(1.5f);
        ReturnToStartButton.Revert();
        ShopButton.Revert();
        yield return new WaitForSeconds(0.89f);


        Basket.ResetToDefault();
        SetNextScene();
        GameManager.UnblockInput();
    }

    void SpawnCoin(Vector3 position)
    {
        var coin = Instantiate(Coin, position, Quaternion.identity);
        coin.gameObject.SetActive(true);
        coin.Origin = new Vector3(position.x, position.y + 0.3f, -6);
        coin.Target = CoinsMovePosition.position;
        Destroy(coin.gameObject, 1f);
        coin.Duration = 1f;
        coin.StartAnimate();
    }

    public void OpenMainScene()
    {
        IsMenuScene = true;
        CameraManager.SetMenuCamera(null);
        CurrentScene.Scene.gameObject.SetActive(false);
        ReturnButton.SetActive(false);
        MainScene.SetActive(true);
        GameManager.Instance.StopSecondSound(SoundType.UI);
        GameManager.Instance.PlaySecondSound(SoundType.UI, "SingingBirds");
        GameManager.Instance.PlaySound(SoundType.Background, "GameChooseMenu");
        GameManager.Instance.StopRepeatSound();
    }

    public void OpenScene(int index)
    {
        if (GeneralSettings.IsBlockInput)
        {
            return;
        }

        GameManager.BlockInput();
        IsMenuScene = false;
        StartCoroutine(Fade.BeginFade(
            () =>
            {
                if (_previousScene != null)
                {
                    _previousScene.Scene.gameObject.SetActive(false);
                }

                CameraManager.SetSceneCamera(null);
                if (index >= Scenes.Count)
                {
                    Debug.LogError(string.Format("Scene with {0} index not exist", index));
                    return;
                }
                YManager.InterstitialShow();
                _currentIndex = index;
                var scene = Scenes[_currentIndex];
                scene.Scene.SetActive(true);
                MainScene.SetActive(false);
                ReturnButton.SetActive(true);
                
            }, GameManager.UnblockInput));

        GameManager.Instance.StopSecondSound(SoundType.UI);
        GameManager.Instance.StopSound(SoundType.Background);
        GameManager.Instance.PlaySound(SoundType.Random);
    }

    public void OnReturnClick()
    {
        if (GeneralSettings.IsBlockInput)
        {
            return;
        }

        GameManager.BlockInput();
        GameManager.Instance.PlaySound(SoundType.UI, "BackButton");
        StartCoroutine(Fade.BeginFade(() =>
        {
            YManager.InterstitialShow();
           ReturnButton.SetActive(false);
           CurrentScene.Scene.gameObject.SetActive(false);
           CurrentScene.Character.Move(CharacterMove.Start);
           CurrentScene.Character.gameObject.SetActive(false);

           SetNextScene();
            OpenMainScene();
           CurrentScene.Character.gameObject.SetActive(true);
        }, () =>
        {
            CurrentScene.Character.Move(CharacterMove.NextLevel);

            GameManager.UnblockInput();
        }));
    }

    public void OnPlayClick()
    {

        if (GeneralSettings.IsBlockInput)
        {
            return;
        }

        GameManager.BlockInput();

        StartCoroutine(_OnPlayClick());
    }

    IEnumerator _OnPlayClick()
    {
        IsMenuScene = true;
        GameManager.Instance.PlaySound(SoundType.UI, "EnterButton");
        yield return new WaitForSeconds(0.8f);
        LeftButtons.StartAnimate();
        RightButtons.StartAnimate();
        PlayButton.StartAnimate();

        yield return new WaitForSeconds(0.4f);
        StartCoroutine(Fade.BeginFade(() =>
        {
           YManager.InterstitialShow();

           CurrentScene.Character.Move(CharacterMove.NextLevel);
           CameraManager.SetMenuCamera(null);
           ReturnToStartButton.Revert();
           ShopButton.Revert();
           SceneCoins.Revert();

                GameManager.Instance.PlaySecondSound(SoundType.UI, "SingingBirds");
                GameManager.Instance.PlaySound(SoundType.Background, "GameChooseMenu");
        }, GameManager.UnblockInput));
    }

    public void OnShopButtonClick()
    {
        CurrentScene.Character.gameObject.SetActive(false);
        Basket.transform.parent.gameObject.SetActive(false);
        StartSceneButton.SetActive(false);
    }

    public void OnCloseShop()
    {
        CurrentScene.Character.gameObject.SetActive(true);
        Basket.transform.parent.gameObject.SetActive(true);
        StartSceneButton.SetActive(true);
    }

    public void OnReturnToStartClick()
    {
        if (GeneralSettings.IsBlockInput)
        {
            return;
        }

        GameManager.BlockInput();
        GameManager.Instance.PlaySound(SoundType.UI, "BackButton");
        ReturnToStartButton.StartAnimate();
        ShopButton.StartAnimate();
        SceneCoins.StartAnimate();
        ShopManager.CloseBuyCoinsScreen();
        ShopManager.Close();
        StartCoroutine(Fade.BeginFade(() =>
        {
            print("Reklama");
           YManager.InterstitialShow();
           FarmManager.HideStoreMode();
           CameraManager.SetSceneCamera(null);
           LeftButtons.Revert();
           RightButtons.Revert();
           PlayButton.Revert();
           PlayButtonAnimator.enabled = true;
           GameManager.Instance.StopSecondSound(SoundType.UI);
           GameManager.Instance.PlaySound(SoundType.Background, "StartScene");
        }, GameManager.UnblockInput));

    }

    public void OnValidate()
    {
    }
}
