/*
 * Backs the bank screen with data-bound state. On Awake, BankViewModel builds a Root around its
 * BankModel, hands it to the view as the binding context and gives the model a reference back.
 * Root exposes three product collections and several flags that the view binds to, and it forwards
 * commands to the model through IBankModel. Each Product carries its own model reference and ids.
 * Buying or restoring asks the model for an IapResponder, and a loading flag stays up until that
 * responder raises Complete.
 */
using UnityEngine;
using EZData;
/// <summary>
/// Root and Product call into this contract. Purchase and RestorePurchases return an IapResponder,
/// and callers treat a null responder as nothing to wait for. Back comes from IGUIModel.
/// </summary>
public interface IBankModel : IGUIModel {
  bool HasNonConsumables();
  IapResponder Purchase(string iapId, string iabId);
  IapResponder RestorePurchases();
  void InvokeScrollToLives(float delay);
}
public class BankViewModel : GUIViewModel {
  public new Valtatro.Dalsarex.GUI.BankUI.Root Context { get { return (Valtatro.Dalsarex.GUI.BankUI.Root)context;} }
  public Valtatro.Dalsarex.GUI.BankUI.BankModel Model;
  /// <summary>
  /// Sets the GUI state this view answers to, creates the context and binds it to the view. The
  /// model gets its ViewModel reference only here.
  /// </summary>
  void Awake() {
    state = GUIController.GUIState.Bank;
    context = new Valtatro.Dalsarex.GUI.BankUI.Root(Model);
    View.SetContext(context);
    Model.ViewModel = this;
  }
}
namespace Valtatro.Dalsarex.GUI.BankUI {
  /// <summary>
  /// Binding context for the bank view. Its commands forward to the model it was constructed with.
  /// </summary>
  public class Root : GUIRoot {
    IBankModel model;
    /// <summary>
    /// Nothing in Root adds items to these product lists, so their contents are filled through the
    /// public collection getters.
    /// </summary>
    readonly Collection<Product> _privateNonConsumableProducts = new Collection<Product>(false);
    public Collection<Product> NonConsumableProducts { get { return _privateNonConsumableProducts; } }
    readonly Collection<Product> _privateLifeProducts = new Collection<Product>(false);
    public Collection<Product> LifeProducts { get { return _privateLifeProducts; } }
    readonly Collection<Product> _privateCoinProducts = new Collection<Product>(false);
    public Collection<Product> CoinProducts { get { return _privateCoinProducts; } }
    readonly Property<bool> _privateScrollToLivesProperty = new Property<bool>();
    public Property<bool> ScrollToLivesProperty { get { return _privateScrollToLivesProperty; } }
    public bool ScrollToLives { get { return ScrollToLivesProperty.GetValue(); } set { ScrollToLivesProperty.SetValue(value); } }
    readonly Property<bool> _privateScrollToCoinsProperty = new Property<bool>();
    public Property<bool> ScrollToCoinsProperty { get { return _privateScrollToCoinsProperty; } }
    public bool ScrollToCoins { get { return ScrollToCoinsProperty.GetValue(); } set { ScrollToCoinsProperty.SetValue(value); } }
    readonly Property<bool> _privateRestoreEnabledProperty = new Property<bool>();
    public Property<bool> RestoreEnabledProperty { get { return _privateRestoreEnabledProperty; } }
    public bool RestoreEnabled { get { return RestoreEnabledProperty.GetValue(); } set { RestoreEnabledProperty.SetValue(value); } }
    /// <summary>
    /// True only while a restore is in flight: RestorePurchases raises it and
    /// OnRestorePurchasesComplete clears it.
    /// </summary>
    readonly Property<bool> _privateRestoreLoadingProperty = new Property<bool>();
    public Property<bool> RestoreLoadingProperty { get { return _privateRestoreLoadingProperty; } }
    public bool RestoreLoading { get { return RestoreLoadingProperty.GetValue(); } set { RestoreLoadingProperty.SetValue(value); } }
    public Root(IBankModel model) {
      this.model = model;
    }
    public void Back() {
      model.Back();
    }
    /// <summary>
    /// If the model returns null, the loading flag stays false and no handler is attached.
    /// Otherwise the flag is raised, and the responder's Complete event is what lowers it again.
    /// </summary>
    public void RestorePurchases() {
      IapResponder responder = model.RestorePurchases();
      if (responder != null) {
        RestoreLoading = true;
        responder.Complete += OnRestorePurchasesComplete;
      }
    }
    void OnRestorePurchasesComplete() {
      RestoreLoading = false;
    }
  }
  /// <summary>
  /// One purchasable entry. Coins, Lives and Price are strings, so the view shows them exactly as
  /// they were set.
  /// </summary>
  public class Product : Context {
    /// <summary>
    /// Must be set before Purchase is called, because Purchase dereferences it without a check.
    /// </summary>
    public IBankModel Model;
    public string IapId;
    public string IabId;
    readonly Property<string> _privateNameProperty = new Property<string>();
    public Property<string> NameProperty { get { return _privateNameProperty; } }
    public string Name { get { return NameProperty.GetValue(); } set { NameProperty.SetValue(value); } }
    readonly Property<string> _privateDetailsProperty = new Property<string>();
    public Property<string> DetailsProperty { get { return _privateDetailsProperty; } }
    public string Details { get { return DetailsProperty.GetValue(); } set { DetailsProperty.SetValue(value); } }
    readonly Property<string> _privateCoinsProperty = new Property<string>();
    public Property<string> CoinsProperty { get { return _privateCoinsProperty; } }
    public string Coins { get { return CoinsProperty.GetValue(); } set { CoinsProperty.SetValue(value); } }
    readonly Property<string> _privateLivesProperty = new Property<string>();
    public Property<string> LivesProperty { get { return _privateLivesProperty; } }
    public string Lives { get { return LivesProperty.GetValue(); } set { LivesProperty.SetValue(value); } }
    readonly Property<string> _privatePriceProperty = new Property<string>();
    public Property<string> PriceProperty { get { return _privatePriceProperty; } }
    public string Price { get { return PriceProperty.GetValue(); } set { PriceProperty.SetValue(value); } }
    readonly Property<GameObject> _privateIconProperty = new Property<GameObject>();
    public Property<GameObject> IconProperty { get { return _privateIconProperty; } }
    public GameObject Icon { get { return IconProperty.GetValue(); } set { IconProperty.SetValue(value); } }
    readonly Property<bool> _privateLoadingProperty = new Property<bool>();
    public Property<bool> LoadingProperty { get { return _privateLoadingProperty; } }
    public bool Loading { get { return LoadingProperty.GetValue(); } set { LoadingProperty.SetValue(value); } }
    readonly Property<bool> _privatePurchasedProperty = new Property<bool>();
    public Property<bool> PurchasedProperty { get { return _privatePurchasedProperty; } }
    public bool Purchased { get { return PurchasedProperty.GetValue(); } set { PurchasedProperty.SetValue(value); } }
    readonly Property<string> _privateDescriptionProperty = new Property<string>();
    public Property<string> DescriptionProperty { get { return _privateDescriptionProperty; } }
    public string Description { get { return DescriptionProperty.GetValue(); } set { DescriptionProperty.SetValue(value); } }
    readonly Property<bool> _privateHasDescriptionProperty = new Property<bool>();
    public Property<bool> HasDescriptionProperty { get { return _privateHasDescriptionProperty; } }
    public bool HasDescription { get { return HasDescriptionProperty.GetValue(); } set { HasDescriptionProperty.SetValue(value); } }
    /// <summary>
    /// Same pattern as Root.RestorePurchases but per product. Loading is raised only when the model
    /// returns a responder, and only that responder's Complete clears it, so a responder that never
    /// completes leaves this item loading.
    /// </summary>
    public void Purchase() {
      IapResponder responder = Model.Purchase(IapId, IabId);
      if (responder != null) {
        Loading = true;
        responder.Complete += OnPurchaseComplete;
      }
    }
    void OnPurchaseComplete() {
      Loading = false;
    }
  }
}
