/*
 * Keeps the bank screen's three product lists in step with ProductManager and the player's
 * purchases, and passes purchase and restore requests on to ProductManager. Start subscribes to
 * GUI state, product list, unlimited-play and double-coin events, then builds the lists and sets
 * visibility. UpdateProducts rebuilds all three lists from every available product; the two
 * purchase-flag events only update the Purchased flag of the matching non-consumable entry. The
 * screen shows only in the Bank and BankInGame states, and other screens reach it through its
 * Singleton instance to ask for a delayed scroll.
 */
using Valtatro.Dalsarex.GUI;
using System;
using UnityEngine;

namespace Valtatro.Dalsarex.GUI.BankUI
{
    public class BankModel : Singleton<BankModel>, IBankModel
    {
        public BankViewModel ViewModel { get; set; }

        void Start()
        {
            Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
            Singleton<ProductManager>.Instance.ProductsChange += OnProductsChange;

    		Singleton<AccountManager>.Instance.Account.OnUnlimitedPlaysChanged += OnUnlimitedPlaysChanged;
    		Singleton<PowerUpManager>.Instance.PlayerPowerUps.OnCoins2xChanged += OnCoins2xChanged;

            UpdateProducts();
            UpdateVisibility();
        }

        void OnProductsChange()
        {
            UpdateProducts();
        }

        void OnGUIStateChanged(GUIController controller)
        {
            UpdateVisibility();
        }

        void OnUnlimitedPlaysChanged(Account account)
        {
            // Only entries whose IabId matches the fusion pack product change; all other entries
            // are left as they are.
            for (int i = 0; i < ViewModel.Context.NonConsumableProducts.Count; i++)
            {
                Product p = ViewModel.Context.NonConsumableProducts.GetItem(i);

                if (p.IabId == Singleton<ProductManager>.Instance.FusionPackProduct.IabId)
                {
                    p.Purchased = Singleton<AccountManager>.Instance.Account.UnlimitedPlays;
                }
            }
        }

        void OnCoins2xChanged(PlayerPowerUps playerPowerUps)
        {
            // Same walk as above, matched against the double-coins product and driven by the
            // Coins2x flag.
            for (int i = 0; i < ViewModel.Context.NonConsumableProducts.Count; i++)
            {
                Product p = ViewModel.Context.NonConsumableProducts.GetItem(i);

                if (p.IabId == Singleton<ProductManager>.Instance.DoubleCoinsProduct.IabId)
                {
                    p.Purchased = Singleton<PowerUpManager>.Instance.PlayerPowerUps.Coins2x;
                }
            }
        }

        public void InvokeScrollToLives(float time)
        {
            // Invoke calls by method name, so the string must stay equal to ScrollToLives.
            Invoke("ScrollToLives", time);
        }

        public void ScrollToLives()
        {
            // Pulses the flag: true, then straight back to false, so each request is a fresh
            // change to true and the flag never stays set.
            ViewModel.Context.ScrollToLives = true;
            ViewModel.Context.ScrollToLives = false;
        }

        public void InvokeScrollToCoins(float time)
        {
            Invoke("ScrollToCoins", time);
        }

        public void ScrollToCoins()
        {
            ViewModel.Context.ScrollToCoins = true;
            ViewModel.Context.ScrollToCoins = false;
        }

        public void Back()
        {
    		Singleton<GUIController>.Instance.Back();
    	}

        /// <summary>
        /// Looks the product up by both ids; if none matches, it logs an error and returns null, so
        /// callers must handle a null responder.
        /// </summary>
        public IapResponder Purchase(string iapId, string iabId)
        {
            global::Product product = Singleton<ProductManager>.Instance.GetProduct(iapId, iabId);

            if (product == null)
            {
                Debug.LogError("Product not found iapId: " + iapId + " iabId: " + iabId);
                return null;
            }

            return Singleton<ProductManager>.Instance.PurchaseProduct(product);
        }

        public IapResponder RestorePurchases()
        {
            return Singleton<ProductManager>.Instance.RestorePurchases();
        }

        /// <summary>
        /// True when the non-consumable list, as last built, has at least one entry.
        /// </summary>
        public bool HasNonConsumables()
        {
            return ViewModel.Context.NonConsumableProducts.Count > 0;
        }

        void UpdateProducts()
        {
            // All three lists are cleared first, so a rebuild does not duplicate entries.
            ViewModel.Context.NonConsumableProducts.Clear();
            ViewModel.Context.LifeProducts.Clear();
            ViewModel.Context.CoinProducts.Clear();

            foreach (global::Product p in Singleton<ProductManager>.Instance.Products)
            {
                // Skip unavailable products
                if (!p.Available)
                {
                    continue;
                }

                // The bank's own Product context, distinct from the global::Product that
                // ProductManager supplies.
                var product = new Product();

                product.Details = p.Details.ToLower();
                product.Name = p.Name.ToLower();
                product.Icon = p.Icon;
                product.Price = p.Price;

                if (p.Coins != 0)
                {
                    // {0:n0} adds group separators and drops decimals; for example, 12500 becomes
                    // "12,500" in an English culture. Zero leaves the text empty.
                    product.Coins = string.Format("{0:n0}", p.Coins);
                }
                else
                {
                    product.Coins = string.Empty;
                }

                if (p.Lives != 0)
                {
                    // For example, 5 becomes "5 lives"; zero lives leaves the text empty.
                    product.Lives = string.Format("{0:n0}", p.Lives) + " lives";
                }
                else
                {
                    product.Lives = string.Empty;
                }

                product.IapId = p.IapId;
                product.IabId = p.IabId;
                product.Model = this;

                // Compared by reference with ProductManager's two special products; any other
                // product keeps Purchased at its default.
                if (p == Singleton<ProductManager>.Instance.DoubleCoinsProduct)
                {
                    product.Purchased = Singleton<PowerUpManager>.Instance.PlayerPowerUps.Coins2x;
                }
                else if (p == Singleton<ProductManager>.Instance.FusionPackProduct)
                {
                    product.Purchased = Singleton<AccountManager>.Instance.Account.UnlimitedPlays;
                }

                product.Description = p.Description;
                // A null or empty description both give false.
                product.HasDescription = p.Description != null && p.Description.Length > 0;

                // Coins win over lives: a product with both goes only to CoinProducts, and one
                // with neither lands in NonConsumableProducts.
                if (p.Coins != 0)
                {
                    ViewModel.Context.CoinProducts.Add(product);
                }
                else if (p.Lives != 0)
                {
                    ViewModel.Context.LifeProducts.Add(product);
                }
                else
                {
                    ViewModel.Context.NonConsumableProducts.Add(product);
                }
            }
        }

        void UpdateVisibility()
        {
            GUIController guiController = Singleton<GUIController>.Instance;

            // Shown in either bank state and hidden in every other state.
            if (guiController.CurrentState == GUIController.GUIState.Bank || guiController.CurrentState == GUIController.GUIState.BankInGame)
            {
                ViewModel.Show();
            }
            else
            {
                ViewModel.Hide();
            }
        }
    }
}
