/*
 * Holds the web account screen's bound values in EZData properties. Each property is paired with a
 * plain getter and setter over the same Property, so code and the bound view share one value. The
 * commands only call the model given to the constructor.
 */
using EZData;

namespace Valtatro.Dalsarex.GUI.AltaLorUI
{
    /// <summary>
    /// Binding root for the web account screen: the typed fields, whether the player is signed in,
    /// the service's last answer, and the buttons, which pass straight to the model.
    /// </summary>
    public class Root : GUIRoot
    {
        /// <summary>
        /// Set once by the constructor, and every command goes through it, so a null model fails
        /// only when a button is pressed.
        /// </summary>
        private IAltaLorModel model;

        public Root(IAltaLorModel model)
        {
            this.model = model;
        }

        public Property<string> EmailProperty
        {
            get { return _privateEmailProperty; }
        }
        /// <summary>
        /// Readonly, so the bound Property object never changes; only its value does.
        /// </summary>
        private readonly Property<string> _privateEmailProperty = new Property<string>();

        public string Email
        {
            get { return EmailProperty.GetValue(); }
            // Writing through the Property rather than a field is what lets the bound input see
            // the change.
            set { EmailProperty.SetValue(value); }
        }

        public Property<string> PasswordProperty
        {
            get { return _privatePasswordProperty; }
        }
        private readonly Property<string> _privatePasswordProperty = new Property<string>();

        public string Password
        {
            get { return PasswordProperty.GetValue(); }
            set { PasswordProperty.SetValue(value); }
        }

        public Property<string> CodeProperty
        {
            get { return _privateCodeProperty; }
        }
        private readonly Property<string> _privateCodeProperty = new Property<string>();

        public string Code
        {
            get { return CodeProperty.GetValue(); }
            set { CodeProperty.SetValue(value); }
        }

        public Property<bool> LoggedInProperty
        {
            get { return _privateLoggedInProperty; }
        }
        private readonly Property<bool> _privateLoggedInProperty = new Property<bool>();

        /// <summary>
        /// AltaLorModel.Start copies the session's sign-in state here, and each session event
        /// updates it.
        /// </summary>
        public bool LoggedIn
        {
            get { return LoggedInProperty.GetValue(); }
            set { LoggedInProperty.SetValue(value); }
        }

        public Property<string> MessageProperty
        {
            get { return _privateMessageProperty; }
        }
        private readonly Property<string> _privateMessageProperty = new Property<string>();

        /// <summary>
        /// Written by AltaLorModel when a request answers, with either a fixed success text or the
        /// error text for the returned code.
        /// </summary>
        public string Message
        {
            get { return MessageProperty.GetValue(); }
            set { MessageProperty.SetValue(value); }
        }

        /// <summary>
        /// Back comes from IGUIModel, which IAltaLorModel extends; the other four commands belong
        /// to this screen.
        /// </summary>
        public void Back()
        {
            model.Back();
        }

        public void Login()
        {
            model.Login();
        }

        public void Logout()
        {
            model.Logout();
        }

        public void ForgotPassword()
        {
            model.ForgotPassword();
        }

        public void Redeem()
        {
            model.Redeem();
        }
    }
}
