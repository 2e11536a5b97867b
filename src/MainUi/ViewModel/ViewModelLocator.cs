/*
 * Fills MVVM Light's shared SimpleIoc container with a dialog service and the view models, and
 * exposes each one through a property that views can bind to. The constructor points
 * CommonServiceLocator at that container and registers the types, and each getter then asks
 * ServiceLocator.Current for its type. Registration is by type with the default key, so the
 * container creates an instance on the first request and returns that same object afterwards. A
 * view model's state is therefore shared by every view that binds it and lasts as long as the
 * container does.
 */
using Common;
using GalaSoft.MvvmLight.Ioc;
using MainUi.AlignMepCurve;
using MainUi.ConnectMepCurve;
using MainUi.CreateVertical;
using MainUi.MepCurveSpacing;
using MainUi.MigrateViewFilter;
using MainUi.OffsetSaddleBend;
using MainUi.PortFilter;
using MainUi.RelateViews;

using CommonServiceLocator;
using MvvmDialogs;
using MainUi.RotateAccessary;
using MainUi.Opening;
using MainUi.Detection;
using System.Runtime.CompilerServices;
using MainUi.BreakMep;
using MainUi.Help;
using MainUi.Protector;

namespace MainUi.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator : Singleton<ViewModelLocator>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ViewModelLocator()
        {
            // This must come before any getter below is read, because ServiceLocator.Current
            // throws until a provider is set. The provider returns the same SimpleIoc.Default that
            // the following lines fill.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            //注册服务定位器，并设置变量为单实例模式
            SimpleIoc.Default.Register<IDialogService>(() => new DialogService());
            // Registered by type only, without a factory: nothing is built here, and the container
            // constructs each view model the first time it is requested.
            SimpleIoc.Default.Register<ConnectMepViewModel>();
            SimpleIoc.Default.Register<RotateAccessaryViewModel>();
            SimpleIoc.Default.Register<CreateVerticalViewModel>();
            SimpleIoc.Default.Register<ExportFilterViewModel>();
            SimpleIoc.Default.Register<AlignHorizontalViewModel>();
            SimpleIoc.Default.Register<AlignVerticalViewModel>();
            SimpleIoc.Default.Register<MepCurveSpacingViewModel>();
            SimpleIoc.Default.Register<SaddleBendPointViewModel>();
            SimpleIoc.Default.Register<SaddleBendDimensionViewModel>();
            SimpleIoc.Default.Register<OffsetPointViewModel>();
            SimpleIoc.Default.Register<OffsetDimensionViewModel>();
            SimpleIoc.Default.Register<RelateViewsViewModel>();
            SimpleIoc.Default.Register<MigrateViewFilterViewModel>();
            SimpleIoc.Default.Register<CreateOpeningsViewModel>();
            SimpleIoc.Default.Register<RulesCtrlViewModel>();
            SimpleIoc.Default.Register<DetectViewModel>();
            SimpleIoc.Default.Register<ResultCtrlViewModel>();
            SimpleIoc.Default.Register<ExportWindowViewModel>();
            SimpleIoc.Default.Register<FamiliesCtrlViewModel>();
            SimpleIoc.Default.Register<DocUpdateWindowViewModel>();
            SimpleIoc.Default.Register<AboutWindowViewModel>();
            SimpleIoc.Default.Register<RegisterWindowViewModel>();
            SimpleIoc.Default.Register<FilterManagerWindowViewModel>();
            SimpleIoc.Default.Register<BreakMepWindowViewModel>();
        }

        //通过获取IoC中已注册的实例值返回实例
        public IDialogService DialogService => ServiceLocator.Current.GetInstance<IDialogService>();

        /// <summary>
        /// Property names need not match type names: a binding to MepConnection receives the
        /// ConnectMepViewModel instance, so renaming a property breaks the bindings that use it.
        /// </summary>
        public ConnectMepViewModel MepConnection => ServiceLocator.Current.GetInstance<ConnectMepViewModel>();

        public RotateAccessaryViewModel RotateAccessary => ServiceLocator.Current.GetInstance<RotateAccessaryViewModel>();

        public CreateVerticalViewModel CreateVertical => ServiceLocator.Current.GetInstance<CreateVerticalViewModel>();

        public ExportFilterViewModel ExportFilter => ServiceLocator.Current.GetInstance<ExportFilterViewModel>();

        public AlignHorizontalViewModel AlignHorizontal => ServiceLocator.Current.GetInstance<AlignHorizontalViewModel>();

        public AlignVerticalViewModel AlignVertical => ServiceLocator.Current.GetInstance<AlignVerticalViewModel>();

        public MepCurveSpacingViewModel MepCurveSpacing => ServiceLocator.Current.GetInstance<MepCurveSpacingViewModel>();

        public SaddleBendPointViewModel SaddleBendPoint => ServiceLocator.Current.GetInstance<SaddleBendPointViewModel>();

        public SaddleBendDimensionViewModel SaddleBendDimension => ServiceLocator.Current.GetInstance<SaddleBendDimensionViewModel>();

        public OffsetPointViewModel OffsetPoint => ServiceLocator.Current.GetInstance<OffsetPointViewModel>();

        public OffsetDimensionViewModel OffsetDimension => ServiceLocator.Current.GetInstance<OffsetDimensionViewModel>();

        public RelateViewsViewModel RelateViews => ServiceLocator.Current.GetInstance<RelateViewsViewModel>();

        public MigrateViewFilterViewModel MigrateViewFilter => ServiceLocator.Current.GetInstance<MigrateViewFilterViewModel>();

        public CreateOpeningsViewModel CreateOpening => ServiceLocator.Current.GetInstance<CreateOpeningsViewModel>();

        /// <summary>
        /// Rules, Result, ExportResults and Families are short names for RulesCtrlViewModel,
        /// ResultCtrlViewModel, ExportWindowViewModel and FamiliesCtrlViewModel respectively.
        /// </summary>
        public RulesCtrlViewModel Rules => ServiceLocator.Current.GetInstance<RulesCtrlViewModel>();

        public DetectViewModel Detect => ServiceLocator.Current.GetInstance<DetectViewModel>();

        public ResultCtrlViewModel Result => ServiceLocator.Current.GetInstance<ResultCtrlViewModel>();

        public ExportWindowViewModel ExportResults => ServiceLocator.Current.GetInstance<ExportWindowViewModel>();

        public FamiliesCtrlViewModel Families => ServiceLocator.Current.GetInstance<FamiliesCtrlViewModel>();

        public DocUpdateWindowViewModel DocUpdate => ServiceLocator.Current.GetInstance<DocUpdateWindowViewModel>();

        /// <summary>
        /// Here the property name keeps the ViewModel suffix and drops Window, and it resolves
        /// BreakMepWindowViewModel.
        /// </summary>
        public BreakMepWindowViewModel BreakMepViewModel => ServiceLocator.Current.GetInstance<BreakMepWindowViewModel>();

        public AboutWindowViewModel About => ServiceLocator.Current.GetInstance<AboutWindowViewModel>();

        /// <summary>
        /// Each read goes back to the container, and it returns the cached instance after the first
        /// call.
        /// </summary>
        public RegisterWindowViewModel Register => ServiceLocator.Current.GetInstance<RegisterWindowViewModel>();

        /// <summary>
        /// Static, so it can be called without reaching the instance; like the constructor, it is
        /// marked NoInlining so the JIT keeps it as a separate call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup()
        {
        }
    }
}
