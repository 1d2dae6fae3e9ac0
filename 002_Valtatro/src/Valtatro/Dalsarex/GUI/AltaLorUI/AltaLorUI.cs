/*
 * Wires up the web account screen. On Awake, AltaLorViewModel wraps its Model in a binding Root
 * and links the model back to itself. Each button's request goes through AltaLorManager, and the
 * answer is written into Message when the responder reports it. LoggedIn follows the session's
 * sign-in, sign-out and expiry events.
 */
using System;
using UnityEngine;

public interface IAltaLorModel : IGUIModel
{
    void Login();
    void Logout();
    void ForgotPassword();
    void Redeem();
}

public class AltaLorViewModel : GUIViewModel
{
    public Valtatro.Dalsarex.GUI.AltaLorUI.AltaLorModel Model;

    void Awake()
    {
        state = GUIController.GUIState.AltaLor;
        context = new Valtatro.Dalsarex.GUI.AltaLorUI.Root(Model);
        View.SetContext(context);
        // The model's Start reads ViewModel.Context, so this link must be set first; Unity runs
        // every Awake before any Start in a scene load, which gives that order.
        Model.ViewModel = this;
    }

    /// <summary>
    /// Hides the base Context behind the typed Root, so callers reach Email, Password and the rest
    /// without casting.
    /// </summary>
    public new Valtatro.Dalsarex.GUI.AltaLorUI.Root Context
    {
        get { return (Valtatro.Dalsarex.GUI.AltaLorUI.Root)context; }
    }
}

namespace Valtatro.Dalsarex.GUI.AltaLorUI
{
    /// <summary>
    /// The web account screen: signs in with Email and Password, signs out, asks for a new
    /// password for Email and redeems the reward Code. Message shows the service's answer, an
    /// error as GetErrorMessage of its code.
    /// </summary>
    public class AltaLorModel : GUIModel, IAltaLorModel
    {
        public AltaLorViewModel ViewModel { get; set; }

        void Start()
        {
            Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
            Singleton<AltaLorManager>.Instance.LoggedIn += OnSessionChanged;
            Singleton<AltaLorManager>.Instance.LoggedOut += OnSessionChanged;
            Singleton<AltaLorManager>.Instance.SessionExpired += OnSessionChanged;
            // Copies in the starting sign-in state, because the session events only report later
            // changes.
            ViewModel.Context.LoggedIn = Singleton<AltaLorSession>.Instance.LoggedIn;
            ViewModel.UpdateVisibility();
        }

        public void Login()
        {
            LoginJson loginJson = new LoginJson();
            loginJson.Email = ViewModel.Context.Email;
            loginJson.Password = ViewModel.Context.Password;
            // The reply is not awaited here; Message changes only when the responder reports
            // success or error.
            ShowAnswer(Singleton<AltaLorManager>.Instance.Login(loginJson), "Signed in.");
        }

        public void Logout()
        {
            ShowAnswer(Singleton<AltaLorManager>.Instance.Logout(), "Signed out.");
        }

        public void ForgotPassword()
        {
            ShowAnswer(Singleton<AltaLorManager>.Instance.ForgotPassword(ViewModel.Context.Email), "Password reset sent.");
        }

        /// <summary>
        /// The code is signed with the signed-in user's id, so Redeem waits for a sign-in.
        /// </summary>
        public void Redeem()
        {
            if (!Singleton<AltaLorSession>.Instance.LoggedIn)
            {
                return;
            }
            ShowAnswer(Singleton<AltaLorManager>.Instance.Redeem(ViewModel.Context.Code), "Reward redeemed.");
        }

        /// <summary>
        /// Attaches handlers to one request's responder. Success shows the fixed text, such as
        /// "Signed out.", and an error shows the manager's text for its code.
        /// </summary>
        void ShowAnswer<T>(Responder<T> responder, string success)
        {
            responder.Success += delegate (T result) { ViewModel.Context.Message = success; };
            responder.Error += delegate (ErrorResult error) { ViewModel.Context.Message = Singleton<AltaLorManager>.Instance.GetErrorMessage(error.Code); };
        }

        /// <summary>
        /// Shared by the sign-in, sign-out and expiry events; it rereads the session instead of
        /// relying on which event fired.
        /// </summary>
        void OnSessionChanged(object sender, EventArgs e)
        {
            ViewModel.Context.LoggedIn = Singleton<AltaLorSession>.Instance.LoggedIn;
        }

        void OnGUIStateChanged(GUIController controller)
        {
            ViewModel.UpdateVisibility();
        }
    }
}
