/*
 * Binding context for an alert dialog. The constructor copies the model's title, message, labels
 * and picture into EZData properties once. Later changes to the model's fields do not reach the
 * view, while setting a Root property does. The Yes, No and Cancel commands forward to the model,
 * which reports the answer through DialogManager.
 */
using EZData;
using UnityEngine;

namespace Alert
{
	/// <summary>
	/// Binding root of an alert: the texts and picture from the model, and the answer commands.
	/// </summary>
	public class Root : Context
	{
		private readonly Property<string> _privateTitleProperty = new Property<string>();
		private readonly Property<string> _privateMessageProperty = new Property<string>();
		private readonly Property<string> _privateYesLabelProperty = new Property<string>();
		private readonly Property<string> _privateNoLabelProperty = new Property<string>();
		private readonly Property<GameObject> _privatePictureProperty = new Property<GameObject>();

		public Root(AlertDialogModel model)
		{
			// Model is kept so the commands can reach the AlertDialogModel that built this Root.
			Model = model;
			Title = model.Title;
			Message = model.Message;
			YesLabel = model.YesLabel;
			NoLabel = model.NoLabel;
			Picture = model.Picture;
		}

		public AlertDialogModel Model { get; private set; }

		/// <summary>
		/// The view binds to these Property objects, and the plain Title property reads and writes
		/// through them.
		/// </summary>
		public Property<string> TitleProperty
		{
			get { return _privateTitleProperty; }
		}

		public string Title
		{
			get { return TitleProperty.GetValue(); }
			set { TitleProperty.SetValue(value); }
		}

		public Property<string> MessageProperty
		{
			get { return _privateMessageProperty; }
		}

		public string Message
		{
			get { return MessageProperty.GetValue(); }
			set { MessageProperty.SetValue(value); }
		}

		public Property<string> YesLabelProperty
		{
			get { return _privateYesLabelProperty; }
		}

		public string YesLabel
		{
			get { return YesLabelProperty.GetValue(); }
			set { YesLabelProperty.SetValue(value); }
		}

		public Property<string> NoLabelProperty
		{
			get { return _privateNoLabelProperty; }
		}

		public string NoLabel
		{
			get { return NoLabelProperty.GetValue(); }
			set { NoLabelProperty.SetValue(value); }
		}

		public Property<GameObject> PictureProperty
		{
			get { return _privatePictureProperty; }
		}

		public GameObject Picture
		{
			get { return PictureProperty.GetValue(); }
			set { PictureProperty.SetValue(value); }
		}

		/// <summary>
		/// AlertDialogModel.Yes clicks with the model's YesLabel, so changing YesLabel here changes
		/// only the label shown, not the text reported to ButtonClicked.
		/// </summary>
		public void Yes()
		{
			Model.Yes();
		}

		public void No()
		{
			Model.No();
		}

		public void Cancel()
		{
			Model.Cancel();
		}
	}
}
