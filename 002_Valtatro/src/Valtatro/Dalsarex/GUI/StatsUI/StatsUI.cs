/*
 * Builds the stats screen. On Awake, StatsViewModel wraps its Model in a Root and links the model
 * back. StatsModel updates visibility on every GUI state change, and it rebuilds the rows from
 * StatManager while the stats state is current.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IStatsModel : IGUIModel
{
}

public class StatsViewModel : GUIViewModel
{
    public Valtatro.Dalsarex.GUI.StatsUI.StatsModel Model;

    void Awake()
    {
        state = GUIController.GUIState.Stats;
        context = new Valtatro.Dalsarex.GUI.StatsUI.Root(Model);
        View.SetContext(context);
        Model.ViewModel = this;
    }

    /// <summary>
    /// Hides the base Context behind the typed Root, so StatsModel reaches Stats without casting.
    /// </summary>
    public new Valtatro.Dalsarex.GUI.StatsUI.Root Context
    {
        get { return (Valtatro.Dalsarex.GUI.StatsUI.Root)context; }
    }
}

namespace Valtatro.Dalsarex.GUI.StatsUI
{
    /// <summary>
    /// Rebuilds the stat rows, in SortIndex order, each time the Stats state is entered.
    /// </summary>
    public class StatsModel : GUIModel, IStatsModel
    {
        public StatsViewModel ViewModel { get; set; }

        void Start()
        {
            Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
            ViewModel.UpdateVisibility();
        }

        void OnGUIStateChanged(GUIController controller)
        {
            ViewModel.UpdateVisibility();

            if (ViewModel.IsCurrent)
            {
                PopulateStats();
            }
        }

        void PopulateStats()
        {
            StatManager statManager = Singleton<StatManager>.Instance;
            // Sorting a copy leaves StatManager's own list order untouched; a stat with SortIndex
            // 1 is listed before one with SortIndex 2.
            List<Stat> stats = new List<Stat>(statManager.Stats);
            stats.Sort((a, b) => a.SortIndex.CompareTo(b.SortIndex));

            // Clearing first keeps a second visit from adding a second set of rows.
            ViewModel.Context.Stats.Clear();
            foreach (Stat stat in stats)
            {
                PlayerStat playerStat = statManager.GetPlayerStat(stat.Id);
                StatContext context = new StatContext();
                context.Name = stat.Name;
                // A stat the player has never recorded shows 0 instead of failing.
                context.Value = playerStat == null ? 0 : playerStat.Value;
                context.Units = stat.Units;
                ViewModel.Context.Stats.Add(context);
            }
        }
    }
}
