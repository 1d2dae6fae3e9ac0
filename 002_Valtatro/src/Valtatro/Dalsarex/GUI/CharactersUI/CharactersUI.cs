/*
 * Drives the character selection screen. CharactersViewModel builds a Root on Awake and links it
 * to CharactersModel. The model's Start subscribes to GUI and character-manager events and builds
 * one UICharacter per character, spawning its 3D preview and recording its Animator. The view
 * calls commands on UICharacter and Root, which forward to the model. An unlocked character is
 * chosen by playing a gesture, then committing the selection and going back; a coin-locked one is
 * bought with the account's coins, or else a dialog offers the bank. Root keeps each item's
 * Selected flag in step with the collection's selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZData;

/// <summary>
/// Commands that Root forwards to the model; Back comes from IGUIModel.
/// </summary>
public interface ICharactersModel : IGUIModel {
  void ShowBank();
  void SelectCharacter(string characterId);
  void BuyCharacter(string characterId);
}
    
/// <summary>
/// Creates the Root around Model, binds it, and gives the model its ViewModel, which
/// CharactersModel.Start reads.
/// </summary>
public class CharactersViewModel : GUIViewModel {
  public new Valtatro.Dalsarex.GUI.CharactersUI.Root Context { get { return (Valtatro.Dalsarex.GUI.CharactersUI.Root)context;} }
  public Valtatro.Dalsarex.GUI.CharactersUI.CharactersModel Model;
  void Awake() {
    state = GUIController.GUIState.Characters;
    context = new Valtatro.Dalsarex.GUI.CharactersUI.Root(Model);
    View.SetContext(context);
    Model.ViewModel = this;
  }
}

namespace Valtatro.Dalsarex.GUI.CharactersUI {
  public class CharactersModel : GUIModel, ICharactersModel {
    /// <summary>
    /// Layer that ChangeLayerRecursive gives every spawned preview object and all of its children.
    /// </summary>
    const int CHARACTER_SELECTION_LAYER = 14;
    /// <summary>
    /// Maps a character id to the Animator found in that character's spawned preview.
    /// CreateCharacters rebuilds it and Gesture reads it.
    /// </summary>
    Dictionary<string, Animator> animators;
    /// <summary>
    /// Screen-wide multiplier applied on top of each character's own select-sound volume.
    /// </summary>
    public float SelectSoundVolume = 1.0f;
    public GameObject PurchaseCoinsPicture;
    public CharactersViewModel ViewModel { get; set; }

    /// <summary>
    /// Relies on ViewModel having been set by CharactersViewModel.Awake, since Unity runs Awake on
    /// scene objects before Start.
    /// </summary>
    void Start() {
      GUIController.Instance.OnStateChanged += OnGUIStateChanged;
      CharacterManager.Instance.OnCharacterUnlocked += OnCharacterUnlocked;
      CharacterManager.Instance.OnCharactersUpdated += OnCharactersUpdated;
      ViewModel.UpdateVisibility();
      CreateCharacters();
    }

    public void Back() {
      GUIController.Instance.Back();
    }

    public void ShowBank() {
      GUIController.Instance.SetState(GUIController.GUIState.Bank);
    }

    /// <summary>
    /// SelectingCharacter makes this one-shot: a second call during the gesture returns early, and
    /// the flag is cleared only when the GUI state changes while this view is current. The sound
    /// and the gesture run as separate coroutines, so their delays are independent.
    /// </summary>
    public void SelectCharacter(string characterId) {
      if (characterId == null || ViewModel.Context.SelectingCharacter) return;
      ViewModel.Context.SelectingCharacter = true;
      Character character = CharacterManager.Instance.GetCharacter(characterId);
      if (character.SelectSound != null) {
        StartCoroutine(PlaySelectSound(character.SelectSound, character.SelectSoundDelay, character.SelectSoundVolume, character.SelectSoundPitch));
      }
      StartCoroutine(Gesture(characterId, character.SelectDuration));
    }

    /// <summary>
    /// No lock-state check is made here; Root.Choose calls this only for items flagged CoinUnlock.
    /// </summary>
    public void BuyCharacter(string characterId) {
      Character character = CharacterManager.Instance.GetCharacter(characterId);
      PurchaseCharacter(character);
    }

    /// <summary>
    /// Clearing SelectingCharacter when this screen is current again lets a new selection start
    /// after the previous gesture ended with Back.
    /// </summary>
    void OnGUIStateChanged(GUIController controller) {
      if (ViewModel.IsCurrent) {
        ViewModel.Context.SelectingCharacter = false;
      }
      ViewModel.UpdateVisibility();
    }

    /// <summary>
    /// Matches items by id rather than by index. Clearing both unlock flags removes the coin and
    /// achievement unlock options for that item.
    /// </summary>
    void OnCharacterUnlocked(Character character) {
      for (int i = 0; i < ViewModel.Context.Characters.Count; i++) {
        UICharacter uiCharacter = ViewModel.Context.Characters.GetItem(i);
        if (uiCharacter.Id == character.Id) {
          uiCharacter.Unlocked = true;
          uiCharacter.CoinUnlock = false;
          uiCharacter.AchievementUnlock = false;
        }
      }
    }

    void OnCharactersUpdated() {
      UpdateCharacters();
    }

    // HELPERS

    IEnumerator Gesture(string characterId, float duration) {
      // Throws if characterId was not registered by CreateCharacters. The selection is committed
      // only after duration seconds, giving the gesture time to play, and Back then leaves the
      // screen.
      Animator animator = animators[characterId];
      animator.SetBool("Gesture", true);
      yield return new WaitForSeconds(duration);
      CharacterManager.Instance.SelectCharacter(characterId);
      Back();
    }

    /// <summary>
    /// The final volume is the product of both factors; for example, a SelectSoundVolume of 0.5 and
    /// a clip volume of 0.8 give 0.4.
    /// </summary>
    IEnumerator PlaySelectSound(AudioClip sound, float delay, float volume, float pitch) {
      yield return new WaitForSeconds(delay);
      NGUITools.PlaySound(sound, SelectSoundVolume * volume, pitch);
    }

    /// <summary>
    /// Unlocks first, then removes the coins. The dialog path leaves the account unchanged.
    /// </summary>
    void PurchaseCharacter(Character character) {
      if (AccountManager.Instance.Account.CanAffordCoins(character.Coins)) {
        CharacterManager.Instance.UnlockCharacter(character.Id);
        AccountManager.Instance.Account.RemoveCoins(character.Coins);
        // reset AnimatePurchase to force delegate to be called in UI
        ViewModel.Context.AnimatePurchase = false;
        ViewModel.Context.AnimatePurchase = true;
      } else {
        ShowMoreCoinsDialog(character.Coins);
      }
    }

    /// <summary>
    /// DialogManager's events are static and shared, so both handlers are attached here and each
    /// handler detaches both. After either answer, none remain attached.
    /// </summary>
    void ShowMoreCoinsDialog(int requiredCoins) {
      DialogManager.ButtonClicked += OnMoreCoinsClicked;
      DialogManager.Cancelled += OnMoreCoinsCancelled;
      DialogManager.ShowPictureAlert(PurchaseCoinsPicture, "Get More Coins?", "You need " + requiredCoins + " coins to purchase this character! Would you like to get some more?", "Yes!", "No");
    }

    void OnMoreCoinsClicked(string text) {
      DialogManager.ButtonClicked -= OnMoreCoinsClicked;
      DialogManager.Cancelled -= OnMoreCoinsCancelled;
      // Compared against the "Yes!" label passed to ShowPictureAlert; any other button just closes
      // the dialog.
      if (text == "Yes!") {
        GUIController.Instance.SetState(GUIController.GUIState.Bank);
      }
    }

    void OnMoreCoinsCancelled() {
      DialogManager.ButtonClicked -= OnMoreCoinsClicked;
      DialogManager.Cancelled -= OnMoreCoinsCancelled;
    }

    /// <summary>
    /// Rebuilds everything. It clears the collection and the animator map, then for each character
    /// spawns its UI prefab, moves it to the selection layer, scales it to 256, places it 200 units
    /// down and leaves it inactive. Dictionary.Add throws if two characters share an id.
    /// </summary>
    void CreateCharacters() {
      ViewModel.Context.Characters.Clear();
      animators = new Dictionary<string, Animator>();
      int selectedIndex = -1;
      for (int i = 0; i < CharacterManager.Instance.Characters.Count; i++) {
        Character character = CharacterManager.Instance.Characters[i];
        PlayerCharacter playerCharacter = CharacterManager.Instance.GetPlayerCharacter(character.Id);
        UICharacter uiCharacter = new UICharacter();
        GameObject characterObject = (GameObject)GameObject.Instantiate(character.UICharacter);
        Animator animator = characterObject.GetComponentInChildren<Animator>();
        animators.Add(character.Id, animator);
        ChangeLayerRecursive(characterObject.transform, CHARACTER_SELECTION_LAYER);
        characterObject.transform.localScale = new Vector3(256, 256, 256);
        characterObject.transform.localPosition = new Vector3(0, -200, 0);
        characterObject.SetActive(false);
        uiCharacter.Root = ViewModel.Context;
        uiCharacter.GameObject = characterObject;
        uiCharacter.Id = character.Id;
        UpdateCharacter(uiCharacter, character);
        uiCharacter.Unlocked = playerCharacter.Unlocked;
        // Unlock options are shown only for characters the player has not unlocked; an unlocked
        // character gets both flags false.
        uiCharacter.AchievementUnlock = character.AchievementUnlock && !playerCharacter.Unlocked;
        uiCharacter.CoinUnlock = character.CoinUnlock && !playerCharacter.Unlocked;
        // The message uses the achievement's goal; for example, a goal of 50 gives "collect 50".
        if (character.AchievementUnlock) {
          Achievement achievement = AchievementManager.Instance.GetAchievement(character.AchievementId);
          int goal = achievement.Goal;
          uiCharacter.AchievementMessage = "collect " + goal;
        }
        ViewModel.Context.Characters.Add(uiCharacter);
        // Remembers the index of the player's current character so it starts selected. If no id
        // matches, nothing is selected.
        if (CharacterManager.Instance.GetCurrentCharacter().Id == character.Id) {
          selectedIndex = i;
        }
      }
      // All three components carry the item count; for example, 6 characters give (6, 6, 6).
      float count = ViewModel.Context.Characters.Count;
      ViewModel.Context.CharacterCount = new Vector3(count, count, count);
      if (selectedIndex > -1) {
        ViewModel.Context.Characters.SelectItem(selectedIndex);
      }
    }

    /// <summary>
    /// Refreshes only the text fields of existing items, looking each one up by id. It does not add
    /// or remove items or touch their unlock flags.
    /// </summary>
    void UpdateCharacters() {
      int total = ViewModel.Context.Characters.Count;
      for (int i = 0; i < total; i++) {
        UICharacter uiCharacter = ViewModel.Context.Characters.GetItem(i);
        Character character = CharacterManager.Instance.GetCharacter(uiCharacter.Id);
        UpdateCharacter(uiCharacter, character);
      }
    }

    void UpdateCharacter(UICharacter uiCharacter, Character character) {
      // Names are shown lower-cased.
      uiCharacter.Name = character.Name.ToLower();
      uiCharacter.Bio = character.Bio;
      // The n0 format adds group separators and no decimals, so 12500 becomes "12,500" under an
      // English culture. A cost of 0 or less shows an empty string.
      uiCharacter.Coins = character.Coins > 0 ? string.Format("{0:n0}", character.Coins) : string.Empty;
    }

    /// <summary>
    /// Walks the transform tree depth first, so every descendant gets the selection layer, not just
    /// the root.
    /// </summary>
    static void ChangeLayerRecursive(Transform t, int layer) {
      t.gameObject.layer = CHARACTER_SELECTION_LAYER;
      foreach (Transform child in t){
        ChangeLayerRecursive(child, layer);
      }
    }
  }
  /// <summary>
  /// Context the characters view binds to. Its commands forward to the model, and the model sets
  /// SelectingCharacter and AnimatePurchase.
  /// </summary>
  public class Root : GUIRoot {
    ICharactersModel model;
    readonly Property<string> _privateCharacterNameProperty = new Property<string>();
    public Property<string> CharacterNameProperty { get { return _privateCharacterNameProperty; } }
    public string CharacterName { get { return CharacterNameProperty.GetValue(); } set { CharacterNameProperty.SetValue(value); } }
    readonly Collection<UICharacter> _privateCharacters = new Collection<UICharacter>(false);
    public Collection<UICharacter> Characters { get { return _privateCharacters; } }
    readonly Property<Vector3> _privateCharacterCountProperty = new Property<Vector3>();
    public Property<Vector3> CharacterCountProperty { get { return _privateCharacterCountProperty; } }
    public Vector3 CharacterCount { get { return CharacterCountProperty.GetValue(); } set { CharacterCountProperty.SetValue(value); } }
    readonly Property<bool> _privateAnimatePurchaseProperty = new Property<bool>();
    public Property<bool> AnimatePurchaseProperty { get { return _privateAnimatePurchaseProperty; } }
    public bool AnimatePurchase { get { return AnimatePurchaseProperty.GetValue(); } set { AnimatePurchaseProperty.SetValue(value); } }
    readonly Property<bool> _privateSelectingCharacterProperty = new Property<bool>();
    public Property<bool> SelectingCharacterProperty { get { return _privateSelectingCharacterProperty; } }
    public bool SelectingCharacter { get { return SelectingCharacterProperty.GetValue(); } set { SelectingCharacterProperty.SetValue(value); } }

    public Root(ICharactersModel model) {
      this.model = model;
      // Subscribing in the constructor keeps Selected flags in sync from the very first selection,
      // including the one CreateCharacters makes.
      Characters.OnSelectionChange += OnSelectionChange;
    }

    /// <summary>
    /// Sets Selected on the selected item and clears it on every other item, comparing by
    /// reference.
    /// </summary>
    void OnSelectionChange() {
      int count = Characters.Count;
      for (int i = 0; i < count; i++) {
        UICharacter uiCharacter = Characters.GetItem(i);
        uiCharacter.Selected = Characters.SelectedItem == uiCharacter;
      }
    }

    // Commands

    public void Back() {
      model.Back();
    }

    public void ShowBank() {
      model.ShowBank();
    }

    /// <summary>
    /// Does nothing when there is no selection, or when the item is neither unlocked nor
    /// coin-unlockable, such as one locked behind an achievement.
    /// </summary>
    public void Choose() {
      if (Characters.SelectedItem == null) return;
      if (Characters.SelectedItem.Unlocked) {
        model.SelectCharacter(Characters.SelectedItem.Id);
      } else if (Characters.SelectedItem.CoinUnlock) {
        model.BuyCharacter(Characters.SelectedItem.Id);
      }
    }
  }
  /// <summary>
  /// One entry in Root.Characters. Root must be set before Select or Choose is called.
  /// </summary>
  public class UICharacter : Context {
    public Root Root;
    public string Id;
    // Bindable Properties
    readonly Property<string> _privateNameProperty = new Property<string>();
    public Property<string> NameProperty { get { return _privateNameProperty; } }
    public string Name { get { return NameProperty.GetValue(); } set { NameProperty.SetValue(value); } }
    readonly Property<string> _privateBioProperty = new Property<string>();
    public Property<string> BioProperty { get { return _privateBioProperty; } }
    public string Bio { get { return BioProperty.GetValue(); } set { BioProperty.SetValue(value); } }
    readonly Property<GameObject> _privateGameObjectProperty = new Property<GameObject>();
    public Property<GameObject> GameObjectProperty { get { return _privateGameObjectProperty; } }
    public GameObject GameObject { get { return GameObjectProperty.GetValue(); } set { GameObjectProperty.SetValue(value); } }
    readonly Property<bool> _privateSelectedProperty = new Property<bool>();
    public Property<bool> SelectedProperty { get { return _privateSelectedProperty; } }
    public bool Selected { get { return SelectedProperty.GetValue(); } set { SelectedProperty.SetValue(value); } }
    readonly Property<bool> _privateUnlockedProperty = new Property<bool>();
    public Property<bool> UnlockedProperty { get { return _privateUnlockedProperty; } }
    public bool Unlocked { get { return UnlockedProperty.GetValue(); } set { UnlockedProperty.SetValue(value); } }
    readonly Property<bool> _privateCoinUnlockProperty = new Property<bool>();
    public Property<bool> CoinUnlockProperty { get { return _privateCoinUnlockProperty; } }
    public bool CoinUnlock { get { return CoinUnlockProperty.GetValue(); } set { CoinUnlockProperty.SetValue(value); } }
    readonly Property<bool> _privateAchievementUnlockProperty = new Property<bool>();
    public Property<bool> AchievementUnlockProperty { get { return _privateAchievementUnlockProperty; } }
    public bool AchievementUnlock { get { return AchievementUnlockProperty.GetValue(); } set { AchievementUnlockProperty.SetValue(value); } }
    readonly Property<string> _privateAchievementMessageProperty = new Property<string>();
    public Property<string> AchievementMessageProperty { get { return _privateAchievementMessageProperty; } }
    public string AchievementMessage { get { return AchievementMessageProperty.GetValue(); } set { AchievementMessageProperty.SetValue(value); } }
    readonly Property<string> _privateCoinsProperty = new Property<string>();
    public Property<string> CoinsProperty { get { return _privateCoinsProperty; } }
    public string Coins { get { return CoinsProperty.GetValue(); } set { CoinsProperty.SetValue(value); } }
    // Commands
    public void Select() {
      // Finds its own index by reference and selects it through the collection, which fires Root's
      // selection handler.
      int count = Root.Characters.Count;
      for (int i = 0; i < count; i++) {
        if (Root.Characters.GetItem(i) == this) {
          Root.Characters.SelectItem(i);
        }
      }
    }
    /// <summary>
    /// Acts on the collection's current selection, which is not necessarily this item.
    /// </summary>
    public void Choose() {
      Root.Choose();
    }
  }
}
