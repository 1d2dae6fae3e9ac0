/*
 * Owns the single Account. Awake loads it and applies starting lives from the default config.
 * Start then reads the "account" config section and subscribes to config changes, reapplying
 * starting lives each time, which Account ignores once it has been serialized.
 */
using UnityEngine;

public class AccountManager : Singleton<AccountManager> {
	public Account Account { get; private set; }

	private const string ConfigSectionKey = "account";
	private AccountConfig config = new AccountConfig();

	private void Awake() {
		Load();
	}

	private void Start() {
		LoadConfig();
	}

	private void Update() {
	
	}

	private void OnConfigChanged() {
		ReadConfigSection();
	}

	private void Load() {
		this.Account = new Account();
		this.Account.Load();
		UpdateStartingLives();
	}

	private void LoadConfig() {
		ReadConfigSection();
		Singleton<Config>.Instance.OnConfigChanged += new ConfigEventHandler(OnConfigChanged);
	}

	private void ReadConfigSection() {
		Singleton<Config>.Instance.LoadSection(ConfigSectionKey, config);
		UpdateStartingLives();
	}

	private void UpdateStartingLives() {
		this.Account.SetStartingLives(config.StartingLives);
	}
}
