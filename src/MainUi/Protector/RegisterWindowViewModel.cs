/*
 * View model for the registration window. StartCmd runs Initialize, which calls
 * AuthManager.Initialize and then copies the authorization state, key, days left, machine code and
 * key dates into bindable properties. ActivateCmd registers the entered key through KeyManager
 * and, on success, runs Initialize again so the window shows the new state. Until StartCmd runs,
 * the constructor loads nothing and every property keeps its default value.
 */
using System;
using AppContext;
using AppContext.Protector;
using Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using UiCommon;

namespace MainUi.Protector
{
  public class RegisterWindowViewModel : ViewModelBase
  {
    public RegisterWindowViewModel()
    {
      this.startCmd = new RelayCommand(new Action(this.Start), false);
      this.activateCmd = new RelayCommand(new Action(this.Activate), new Func<bool>(this.CanActivate), false);
    }

    /// <summary>
    /// Which fields are set depends on the state. Registered sets Key and DaysLeft from the
    /// validator, Expired sets only Key, and Trial sets only DaysLeft from the trial manager. Any
    /// other state leaves both unchanged.
    /// </summary>
    private void Initialize()
    {
      AuthManager.Initialize();
      this.AuthState = AuthManager.AuthState;
      switch (this.AuthState)
      {
        case AuthState.Registered:
          this.Key = KeyManager.KeyInfo.Key;
          this.DaysLeft = KeyManager.Validator.GetDaysLeft();
          break;
        case AuthState.Expired:
          this.Key = KeyManager.KeyInfo.Key;
          break;
        case AuthState.Trial:
          this.DaysLeft = TrialManager.DaysLeft;
          break;
      }
      // Both dates use the short "d" pattern of the culture returned for zh_CN. Each date becomes
      // null when KeyManager holds no key info.
      var supportedCulture = CultureManager.GetSupportedCulture(CultureType.zh_CN);
      // "X8" writes the machine code as uppercase hexadecimal, padded with zeros to at least eight
      // digits.
      this.MachineCode = KeyUtils.GetMachineCode().ToString("X8");
      string str1;
      if (KeyManager.KeyInfo != null)
      {
        KeyInfo keyInfo = KeyManager.KeyInfo;
        DateTime dateTime = keyInfo.BeginDate;
        str1 = dateTime.ToString("d", supportedCulture);
      }
      else
        str1 = null;
      this.BeginDate = str1;
      string str2;
      if (KeyManager.KeyInfo != null)
      {
        KeyInfo keyInfo = KeyManager.KeyInfo;
        DateTime dateTime = keyInfo.EndDate;
        str2 = dateTime.ToString("d", supportedCulture);
      }
      else
        str2 = null;
      this.EndDate = str2;
    }

    public AuthState AuthState
    {
      get => this.authState;
      private set => this.Set<AuthState>(ref this.authState, value, false, nameof (AuthState));
    }

    public string Key
    {
      get => this.key;
      set => this.Set<string>(ref this.key, value, false, nameof (Key));
    }

    public string MachineCode
    {
      get => this.machineCode;
      set => this.Set<string>(ref this.machineCode, value, false, nameof (MachineCode));
    }

    public string BeginDate
    {
      get => this.beginDate;
      private set => this.Set<string>(ref this.beginDate, value, false, nameof (BeginDate));
    }

    public string EndDate
    {
      get => this.endDate;
      private set => this.Set<string>(ref this.endDate, value, false, nameof (EndDate));
    }

    public int DaysLeft
    {
      get => this.daysLeft;
      private set => this.Set<int>(ref this.daysLeft, value, false, nameof (DaysLeft));
    }

    public RelayCommand ActivateCmd => this.activateCmd;

    private void Activate()
    {
      var str = KeyManager.KeyInfo?.Key;
      // This blocks reactivation only when a key is already stored and the entered key matches it
      // under an ordinal comparison. An empty or missing stored key always goes on to
      // registration.
      if (!str.IsNullOrEmpty() && str.OrdinalEquals(this.Key, false))
      {
        UiUtil.ShowMessageBox("不能使用当前注册码重复激活。");
      }
      else
      {
        // If Register fails, its exception message is shown and the method returns before
        // Initialize runs, so the displayed values stay as they were.
        try
        {
          KeyManager.Register(this.Key);
        }
        catch (Exception ex)
        {
          UiUtil.ShowMessageBox("激活失败：\n\n" + ex.Message);
          return;
        }
        // Set raises PropertyChanged only when a value actually changes. These explicit raises
        // refresh the bindings even when the reloaded values are equal to the old ones.
        this.Initialize();
        this.RaisePropertyChanged(() => this.AuthState);
        this.RaisePropertyChanged(() => this.BeginDate);
        this.RaisePropertyChanged(() => this.EndDate);
        this.RaisePropertyChanged(() => this.DaysLeft);
        UiUtil.ShowMessageBox("激活成功。");
      }
    }

    /// <summary>
    /// This always returns true, so the activate command is never disabled by this check.
    /// </summary>
    private bool CanActivate() => true;

    public RelayCommand StartCmd => this.startCmd;

    private void Start() => this.Initialize();

    private AuthState authState;
    private string key;
    private string machineCode;
    private string beginDate;
    private string endDate;
    private int daysLeft;
    private readonly RelayCommand activateCmd;
    private readonly RelayCommand startCmd;
  }
}
