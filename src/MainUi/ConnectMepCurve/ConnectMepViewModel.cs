/*
 * Backs the MEP connection window: the climb method, slope angle and two-elbow settings are loaded
 * from Workspace.GuiConfig and every later change is written back there. Once the content has
 * rendered, a pick loop starts; each pass lets the user multi-pick curves of the allowed
 * categories and commits when two to four were picked. The commit copies the elbow settings into
 * the static MepConnectionConfig, calls Connect with the chosen angle inside the supplied
 * transaction, and reports the known connection errors in task dialogs. The A and V keys switch
 * the climb method while the window is active.
 */
namespace MainUi.ConnectMepCurve
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Common;
    using Common.Collections;
    using MainUi.NorneRixBase;
    using MepConnection;
    using MvvmDialogs;
    using RevitCommon;

    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;
    using UiCommon;

    using MessageToken = UiCommon.MessageToken;
    using Workspace = RevitCommon.Workspace;
    using DoubleExtensions = RevitCommon.DoubleExtensions;
    using WindowsForm = System.Windows.Forms;

    /// <summary>
    /// 连接的界面逻辑都封装在此类
    /// </summary>
    public sealed class ConnectMepViewModel: NaiveVmBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public ConnectMepViewModel()
        {
            // Refilled on every pick attempt and cleared by Reset, so it only ever holds the
            // current selection.
            this.PickedElems = new List<MEPCurve>();
            // The backing field is set directly, so this 45 degree default (about 0.785 rad) is
            // not written to GuiConfig the way a property assignment would be.
            this.angle       = DoubleExtensions.DegToRad(45);

            // 角度预设列表
            this.anglePresets = new List<string>
                                {
                                    "60",
                                    "45",
                                    "30",
                                    "22.5"
                                };

            // 两个弯头中间的短直管的默认长度 100mm
            this.twoElbowShortLength = DoubleExtensions.UnitMmToFt(100);
        }

        /// <inheritdoc />
        protected override void Init()
        {
            // The stored method is compared as the enum's name, ordinal and case-sensitive; any
            // value other than an exact "AddingVertical" falls back to ChangingTilt.
            if (StringExt.OrdinalEquals(Workspace.GuiConfig.ConnectMepClimbMethod, ClimbingMethod.AddingVertical.ToString(), ignoreCase: false))
            {
                this.ClimbMethod = ClimbingMethod.AddingVertical;
            }
            else
            {
                this.ClimbMethod = ClimbingMethod.ChangingTilt;
            }

            // These go through the property setters, so each loaded value is also written straight
            // back to GuiConfig.
            this.Angle                = Workspace.GuiConfig.ConnectMepClimbAngle;
            this.IfDouble45Elbow      = Workspace.GuiConfig.ConnectMepIfDouble45Elbow;
            this.TwoElbowShortLength = Workspace.GuiConfig.ConnectMepTwoElbowShortLength;
        }

        /// <inheritdoc />
        protected override void Reset()
        {
            this.PickedElems.Clear();
        }

        /// <summary>
        /// 选中的对象
        /// </summary>
        public List<MEPCurve> PickedElems { get; private set; }

        #region 绑定的数据

        private ClimbingMethod method;

        /// <summary>
        /// 爬坡的方式
        /// </summary>
        public ClimbingMethod ClimbMethod
        {
            get => this.method;
            set
            {
                // Every assignment, including the one in Init, is persisted as the enum's name,
                // which is the form Init compares against.
                Workspace.GuiConfig.ConnectMepClimbMethod = value.ToString();
                this.Set(() => this.ClimbMethod, ref this.method, value);
            }
        }

        private double angle;

        /// <summary>
        /// 爬坡的坡度
        /// <remarks>弧度制</remarks>
        /// </summary>
        public double Angle
        {
            get => this.angle;
            set
            {
                // The value is in radians, so GuiConfig stores radians too; Commit ignores it
                // whenever ClimbMethod is AddingVertical.
                Workspace.GuiConfig.ConnectMepClimbAngle = value;
                this.Set(() => this.Angle, ref this.angle, value);
            }
        }

        /// <summary>
        /// Entries are degree values as strings; AnglePresetChangedCmd parses them with the
        /// invariant culture so "22.5" is read the same under any locale.
        /// </summary>
        private List<string> anglePresets;

        /// <summary>
        /// 角度预设列表
        /// </summary>
        public List<string> AnglePresets
        {
            get => this.anglePresets;
            set => this.Set(() => this.AnglePresets, ref this.anglePresets, value);
        }

        private string selectedPresetAngle;

        /// <summary>
        /// 选中的预设角度
        /// </summary>
        public string SelectedPresetAngle
        {
            get => this.selectedPresetAngle;
            set => this.Set(() => this.SelectedPresetAngle, ref this.selectedPresetAngle, value);
        }

        private bool ifDouble45Elbow;

        /// <summary>
        /// false-使用一个弯头，true-使用两个45度弯头
        /// </summary>
        public bool IfDouble45Elbow
        {
            get => this.ifDouble45Elbow;
            set
            {
                Workspace.GuiConfig.ConnectMepIfDouble45Elbow = value;
                this.Set(() => this.IfDouble45Elbow, ref this.ifDouble45Elbow, value);
            }
        }

        /// <summary>
        /// Stored in Revit internal feet, like the constructor default of 100 mm, which is about
        /// 0.328 ft.
        /// </summary>
        private double twoElbowShortLength;

        /// <summary>
        /// 两个45度弯头中间的短直管长度
        /// </summary>
        public double TwoElbowShortLength
        {
            get => this.twoElbowShortLength;
            set
            {
                Workspace.GuiConfig.ConnectMepTwoElbowShortLength = value;
                this.Set(() => this.TwoElbowShortLength, ref this.twoElbowShortLength, value);
            }
        }

        private RelayCommand anglePresetChangedCmd;

        /// <summary>
        /// 选中的角度预设改变触发
        /// </summary>
        public RelayCommand AnglePresetChangedCmd => this.anglePresetChangedCmd ?? (this.anglePresetChangedCmd = new RelayCommand(() =>
        {
            // Only a string that exactly matches a preset is applied, so a null selection does
            // nothing; for example "22.5" becomes 22.5 degrees, about 0.393 rad.
            if (this.AnglePresets.Contains(this.SelectedPresetAngle, StringComparer.Ordinal))
            {
                this.Angle = double.Parse(this.SelectedPresetAngle, CultureInfo.InvariantCulture).DegToRad();
                // Clearing the selection means choosing the same preset again is still a change of
                // value.
                this.SelectedPresetAngle = default;
            }
        }));

        #endregion

        /// <inheritdoc />
        protected override void ContentRendered()
        {
            this.RaiseLoopCmd.Execute(default);
        }

        /// <inheritdoc />
        protected override void SingleLoop(UIApplication uiApp)
        {
            // 一次性选择后立即尝试执行连接操作，无需确认阶段
            this.TryPickMulti(uiApp);
            // PickMulti can return with the list empty, after a cancel or an undo or redo, so the
            // count is checked again here and nothing is committed then.
            if (this.PickedElems.Count >= 2 && this.PickedElems.Count <= 4)
            {
                this.TryCommit(uiApp);
            }
        }

        /// <inheritdoc />
        protected override void PickMulti(UIApplication uiApp)
        {
            var aid = new CmdAid(uiApp);

            // Repick and the list are reset before and inside the loop, so a failed attempt never
            // leaves stale elements behind.
            this.PickedElems.Clear();
            this.Repick = false;
            do
            {
                this.Repick = false;
                this.PickedElems.Clear();

                // A new filter is built on each attempt, allowing only the element types mapped
                // from MepCategories.
                var fiter = new SelectionFilter();
                fiter.AllowTypes.AddRange(this.MepCategories.ToTypes());

                var multiPicker = new MultiPicker(aid.UiDoc) { Filter = fiter, Prompt = "拾取“同类别管线”以进行连接，右键、空格或回车完成" };
                switch (multiPicker.Execute())
                {
                    case PickerResult.Finished:
                        {
                            var count = multiPicker.PickedData.HostElements.Count();
                            // A wrong count starts a new pick instead of failing; picking five
                            // curves, for example, sets Repick and the user must pick again.
                            if (count >= 2 && count <= 4)
                            {
                                this.PickedElems.AddRange(multiPicker.PickedData.HostElements.Cast<MEPCurve>());
                                this.Repick = false;
                            }
                            else
                            {
                                this.Repick = true;
                            }

                            break;
                        }

                    case PickerResult.Cancelled:
                        {
                            this.Repick   = false;
                            // Clearing LoopNext and sending CancelToView ends both this pick and
                            // any further loop passes.
                            this.LoopNext = false;

                            // 停掉所有后续的生成的命令
                            Messenger.Default.Send(MessageToken.CancelToView);
                            break;
                        }

                    case PickerResult.Continued:
                        {
                            this.Repick = true;
                            break;
                        }

                    case PickerResult.Undoing:
                    case PickerResult.Redoing:
                        {
                            // Repick stays false here, so the do-while exits with PickedElems
                            // empty and SingleLoop skips the commit.
                            this.BreakAndReloopAsync();
                            break;
                        }

                    default:
                        {
                            // Any other picker result also restarts the pick.
                            this.Repick = true;
                            break;
                        }
                }
            }
            while (this.Repick);
        }

        /// <inheritdoc />
        protected override void Commit(UIApplication uiApp, Transaction trans)
        {
            // AddingVertical always uses pi/2, a 90 degree riser; only ChangingTilt uses the
            // stored slope.
            var angle = this.Angle;
            if (this.ClimbMethod == ClimbingMethod.AddingVertical)
            {
                angle = Math.PI / 2;
            }

            // The transaction name ends with the count, so connecting three curves gives a name
            // ending in 3.
            trans.SetName($"连接管线：{this.PickedElems.Count()}");
            try
            {
                // These are static settings read by the connection code, so they are refreshed
                // from the UI right before each Connect.
                MepConnectionConfig.IfDouble45Elbow    = this.IfDouble45Elbow;
                MepConnectionConfig.TwoElbowShortLength = this.TwoElbowShortLength;
                this.PickedElems.Connect(angle);
            }
            catch (AlreadyConnectedException)
            {
                TaskDialog.Show(Locale.Application.AppName, "请勿重复连接");
            }
            catch (NotOrthogonalException)
            {
                TaskDialog.Show(Locale.Application.AppName, "非圆不正交的管线之间无法创建连接管");
            }
            catch (Exception e) when (e.Message.Contains("不能") && e.Message.Contains("重合"))
            {
                // Handlers are tried in order, so an exception whose message matches one of these
                // two text filters is reported here even if it is one of the typed exceptions
                // handled below.
                TaskDialog.Show(Locale.Application.AppName, "不能连接重合的管线");
            }
            catch (Exception e) when (e.Message.Contains("间距太短"))
            {
                TaskDialog.Show(Locale.Application.AppName, "管线的间距太短");
            }
            catch (FailedInsertCableTrayFittingException e)
            {
                TaskDialog.Show(Locale.Application.AppName, $"创建桥架管件失败，请确保桥架的布管设置和空间关系正确：{e.Message}");
            }
            catch (FailedInsertMepFittingException e)
            {
                TaskDialog.Show(Locale.Application.AppName, $"创建管件失败，请确保管线的布管设置和空间关系正确：{e.Message}");
            }
            catch (MepCurveException e)
            {
                // A MepCurveLineTiltException points the user at a slight slope; any other
                // MepCurveException is reported as too short or lacking space.
                if (e is MepCurveLineTiltException)
                {
                    TaskDialog.Show(Locale.Application.AppName, "请检查管线是否微小的倾斜坡度。");
                }
                else
                {
                    TaskDialog.Show(Locale.Application.AppName, "管线的长度太短，或者管线之间的空间不够生成管线和贯通管");
                }
            }
            catch (InvalidOperationException e)
            {
                TaskDialog.Show(Locale.Application.AppName, e.Message);
            }
            catch (NotSupportedException e)
            {
                // An exception of any other type, or a plain Exception whose message matches
                // neither text filter, is not caught and leaves Commit.
                TaskDialog.Show(Locale.Application.AppName, e.Message);
            }
        }

        /// <inheritdoc />
        protected override void HandleMsg(MessageToken mt)
        {
        }

        /// <inheritdoc />
        protected override void HandleKeyUp(WindowsForm.KeyEventArgs e)
        {
            // KeyData includes modifier keys, so only a bare A or V matches; Shift+A, for example,
            // leaves the method unchanged.
            switch (e.KeyData)
            {
                case WindowsForm.Keys.A:
                    {
                        this.ClimbMethod = ClimbingMethod.ChangingTilt;
                        break;
                    }

                case WindowsForm.Keys.V:
                    {
                        this.ClimbMethod = ClimbingMethod.AddingVertical;
                        break;
                    }
            }
        }
    }
}
