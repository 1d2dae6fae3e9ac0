/*
 * Game-over screen commands, play again and home, added to IGUIModel.
 */
namespace Valtatro.Dalsarex.GUI.GameOverUI
{
	public interface IGameOverModel : IGUIModel
	{
		void PlayAgain();
		void Home();
	}
}
