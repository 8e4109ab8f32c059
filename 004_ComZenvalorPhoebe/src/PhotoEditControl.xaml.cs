/*
 * Hosts a photo editing overlay: on load it fills the shared browse list with the editable
 * selected photos, and each change of its current photo loads that file into an EditState kept per
 * path until the overlay is removed. A panel chosen in the left list raises ApplyOperationEvent.
 * OnApplyOperation reads the panel's named controls into an EditStep delegate, and ApplyStep runs
 * it on the shown image and pushes the previous image for undo. Toolbar delegates save, undo,
 * redo, list history, revert, compare, or rerun the last step over the browse list. Mouse handlers
 * on the image record crop and text positions in photo pixels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.PhotoEdit.Manage;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// The edit overlay the main window opens on the selected photos. It hosts 007's panels: the
    /// left list picks an operation, the concrete panel's Apply has the edit done here (through
    /// EditOperation and the Bitmap*Effect classes where the pixel engine has one), and the toolbar
    /// keeps the result (save, save as, undo, redo, history, original, compare, batch).
    /// </summary>
    public partial class PhotoEditControl : PhotoControlBase
    {
        #region 字段
        /// <summary>
        /// One photo's edits: the image read from the file, the one shown, and the steps before it.
        /// </summary>
        private class EditState
        {
            /// <summary>
            /// Original is not replaced after loading; Current is what is shown and saved. Each
            /// applied step keeps a full image on the undo stack until the overlay is removed.
            /// </summary>
            public BitmapSource Original;
            public BitmapSource Current;
            public Stack<BitmapSource> UndoSteps = new Stack<BitmapSource>();
            public Stack<BitmapSource> RedoSteps = new Stack<BitmapSource>();
            /// <summary>
            /// UndoNames is a List rather than a Stack so ShowHistory can read the names oldest
            /// first by index. Its count stays equal to UndoSteps.Count, and RedoNames stays level
            /// with RedoSteps, because every push and pop below moves an image and a name together.
            /// </summary>
            public List<string> UndoNames = new List<string>();
            public Stack<string> RedoNames = new Stack<string>();
        }

        /// <summary>
        /// A step maps an input image to a new one, or to null when it cannot be applied. It
        /// captures the panel values at Apply time, so BatchOperation can rerun it later on other
        /// photos.
        /// </summary>
        private delegate BitmapSource EditStep(BitmapSource source);

        /// <summary>
        /// Keyed by file path, ignoring case, so moving between photos in the browse list keeps
        /// each photo's unsaved edits and history.
        /// </summary>
        private Dictionary<string, EditState> m_States = new Dictionary<string, EditState>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The state of the shown photo, or null when nothing is loaded; every toolbar action
        /// checks it first.
        /// </summary>
        private EditState m_State = null;
        private string m_sCurrentPath = string.Empty;
        private PhotoEditOptTypes m_CurrentOp = PhotoEditOptTypes.COLOR;
        /// <summary>
        /// m_bPanelOpen gates the mouse handlers on the image, and m_bComparing makes ShowCurrent
        /// show Original instead of Current. m_bFilled lets OnLoaded fill the list only once, even
        /// if Loaded fires again.
        /// </summary>
        private bool m_bPanelOpen = false;
        private bool m_bComparing = false;
        private bool m_bFilled = false;

        // crop rectangle dragged on the photo, in the photo's pixels
        private Point m_CropStart;
        /// <summary>
        /// m_CropPixels stays Empty until a drag leaves a non-empty area inside the image, and
        /// BuildCropStep makes no step while it is Empty.
        /// </summary>
        private bool m_bCropDragging = false;
        private Int32Rect m_CropPixels = Int32Rect.Empty;

        // where the text goes, in the photo's pixels
        private Point m_TextPixel;
        /// <summary>
        /// Until the image is clicked with the text panel open, the text step centres on the photo.
        /// </summary>
        private bool m_bTextPlaced = false;

        // the last applied step, for the batch button
        private EditStep m_LastStep = null;
        #endregion

        #region 构造函数
        public PhotoEditControl()
            : base(null)
        {
            InitializeComponent();

            // The child panels and the toolbar call back into this control through these delegate
            // fields, so the methods assigned here run when their buttons are pressed.
            PART_LeftEdits.SetContreteOperation = SetContreteOperation;
            PART_ConcreteOp.SetContreteOperation = SetContreteOperation;

            PART_ToolBar.m_OpenButtonDelegate = OpenPhoto;
            PART_ToolBar.m_SaveButtonDelegate = SavePhoto;
            PART_ToolBar.m_SaveAsButtonDelegate = SavePhotoAs;
            PART_ToolBar.m_UnDoButtonDelegate = Undo;
            PART_ToolBar.m_RedoButtonDelegate = Redo;
            PART_ToolBar.m_OperationHistoryButtonDelegate = ShowHistory;
            PART_ToolBar.m_OrginButtonDelegate = BackToOriginal;
            PART_ToolBar.m_CompareButtonDelegate = ComparePhoto;
            PART_ToolBar.m_BatOperationButtonDelegate = BatchOperation;
            PART_BrowseArea.m_ReturnPhoebeButtonDelegate = ReturnPhoebe;

            // The handler is added on this control, so the event raised by whichever concrete
            // panel is hosted inside it reaches OnApplyOperation.
            AddHandler(PhotoEditConcreteOp.ApplyOperationEvent, new RoutedEventHandler(OnApplyOperation));
            // The browse source is static and outlives this control; OnRemoveControl removes this
            // subscription again.
            FManagerDatas.s_EditBrowsePhotoDataSource.PropertyChanged += EditBrowse_PropertyChanged;
            Loaded += new RoutedEventHandler(OnLoaded);
        }
        #endregion

        #region 载入照片
        /// <summary>
        /// Fills the browse list with the selected photos (the list or the basket, as the print
        /// button takes them). With nothing editable the overlay takes itself away again.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, for example when the element is re-added to the
            // tree, so the list is filled only the first time.
            if (m_bFilled)
            {
                return;
            }
            m_bFilled = true;

            EditBrowsePhotoDataSource browse = FManagerDatas.s_EditBrowsePhotoDataSource;
            // The shared list is cleared first so photos left from an earlier overlay do not mix
            // in.
            browse.EditDataSource.Clear();
            bool bFromBasket;
            ArrayList items = GlobalManager.g_MainWindow.GetSelectedPhotosAuto(out bFromBasket);
            if (items != null)
            {
                foreach (object item in items)
                {
                    // Unsupported or missing files are skipped: a selection of three where one is
                    // a .tif gives two entries.
                    Photo photo = GetPhoto(item);
                    if (photo != null && IsEditable(photo.FilePath))
                    {
                        browse.EditDataSource.Add(new EditPhoto(photo));
                    }
                }
            }

            if (browse.EditDataSource.Count == 0)
            {
                browse.Index = -1;
                // ReturnPhoebe runs later on the dispatcher, after this Loaded handler returns,
                // rather than removing the control from inside its own Loaded event.
                Dispatcher.BeginInvoke(new Action(ReturnPhoebe));
                return;
            }
            // The photo is shown only when the browse source raises PropertyChanged for
            // CurrentPhoto, which calls LoadCurrentPhoto. It is not loaded by a direct call here.
            browse.Index = 0;
        }

        private static Photo GetPhoto(object item)
        {
            // The selection can hold any of these wrappers, each exposing its Photo. Anything else
            // goes through the final cast and yields null, which OnLoaded skips.
            if (item is RightShowPhoto)
            {
                return (item as RightShowPhoto).PhotoProperty;
            }
            if (item is BasketPhoto)
            {
                return (item as BasketPhoto).PhotoProperty;
            }
            if (item is EditPhoto)
            {
                return (item as EditPhoto).PhotoProperty;
            }
            return item as Photo;
        }

        /// <summary>
        /// A local file of a format the encoders can write back.
        /// </summary>
        private static bool IsEditable(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return false;
            }
            // ToLower lets .JPG match. Other extensions are refused, so every listed photo has an
            // encoder in SaveBitmap to be written back with.
            string ext = Path.GetExtension(path).ToLower();
            return ext == ".png" || ext == ".gif" || ext == ".jpe" || ext == ".jpeg"
                || ext == ".jpg" || ext == ".jfif" || ext == ".bmp";
        }

        private void EditBrowse_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPhoto")
            {
                LoadCurrentPhoto();
            }
        }

        /// <summary>
        /// Shows the browse list's current photo. Edits of a photo left unsaved stay with it while
        /// the overlay is open.
        /// </summary>
        private void LoadCurrentPhoto()
        {
            // Switching photos closes any open panel and ends compare mode, so a crop rectangle
            // drawn on the previous photo is never applied to this one.
            ClosePanel();
            m_bComparing = false;
            EditPhoto current = FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto;
            if (current == null || current.PhotoProperty == null)
            {
                m_State = null;
                m_sCurrentPath = string.Empty;
                PART_EditImage.Source = null;
                return;
            }

            string path = current.PhotoProperty.FilePath;
            EditState state;
            // A photo seen before reuses its state, so its unsaved edits and undo history come
            // back. A new one is read from its file and starts with Current equal to Original.
            if (!m_States.TryGetValue(path, out state))
            {
                BitmapSource image = LoadBitmap(path);
                // An unreadable file leaves no state and no image, so the toolbar actions do
                // nothing until another photo is chosen.
                if (image == null)
                {
                    m_State = null;
                    m_sCurrentPath = string.Empty;
                    PART_EditImage.Source = null;
                    return;
                }
                state = new EditState();
                state.Original = image;
                state.Current = image;
                m_States[path] = state;
            }
            m_State = state;
            m_sCurrentPath = path;
            ShowCurrent();
        }

        /// <summary>
        /// Reads the whole file at once (the file stays free to be rewritten), as 32bpp BGRA.
        /// </summary>
        private static BitmapSource LoadBitmap(string path)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole file during EndInit and closes it, so SaveBitmap can
                // later replace the same file. IgnoreImageCache keeps WPF from returning an older
                // decoded copy of a file that has been saved since.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.UriSource = new Uri(path);
                image.EndInit();
                // Converting to Bgra32 gives every step the same pixel layout. Freeze makes the
                // bitmap immutable, so the same object can sit in several undo stacks and be read
                // from other threads.
                FormatConvertedBitmap converted = new FormatConvertedBitmap(image, PixelFormats.Bgra32, null, 0);
                converted.Freeze();
                return converted;
            }
            catch (Exception ex)
            {
                // Errors only go to the trace log; the caller treats the null as an unreadable
                // photo.
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, false);
                return null;
            }
        }

        private void ShowCurrent()
        {
            if (m_State == null)
            {
                PART_EditImage.Source = null;
                return;
            }
            // Compare mode shows Original. ApplyStep, opening a panel and switching photos all
            // clear m_bComparing, so compare does not stay on after editing.
            PART_EditImage.Source = m_bComparing ? m_State.Original : m_State.Current;
        }
        #endregion

        #region 编辑面板
        /// <summary>
        /// The left list opens a panel with true; a panel's Apply or Cancel closes it with false.
        /// </summary>
        private void SetContreteOperation(bool bValue, PhotoEditOptTypes OptionType)
        {
            // Opening needs a loaded photo; with none, a true call is treated like a close.
            if (bValue && m_State != null)
            {
                m_CurrentOp = OptionType;
                m_bPanelOpen = true;
                m_bComparing = false;
                ShowCurrent();
                // Each opened panel starts with no crop rectangle and no text point, so a
                // rectangle from an earlier crop cannot be reused.
                ResetCrop();
                m_bTextPlaced = false;
                // The old concrete control is removed before SetContreteOp builds the one for
                // OptionType, so only one panel is hosted at a time.
                PART_ConcreteOp.RemoveContreteControl();
                PART_ConcreteOp.SetContreteOp(OptionType);
                PART_ConcreteOp.Visibility = Visibility.Visible;
                if (OptionType == PhotoEditOptTypes.TEXT || OptionType == PhotoEditOptTypes.WATERMARK)
                {
                    // The watermark box starts with the most recently used text of the logged-in
                    // account; plain text starts empty.
                    PART_EditTextBox.Text = OptionType == PhotoEditOptTypes.WATERMARK ? GetLastWaterMarkText() : string.Empty;
                    PART_EditTextBox.Visibility = Visibility.Visible;
                }
                else
                {
                    PART_EditTextBox.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                ClosePanel();
            }
        }

        private void ClosePanel()
        {
            m_bPanelOpen = false;
            PART_ConcreteOp.RemoveContreteControl();
            PART_ConcreteOp.Visibility = Visibility.Collapsed;
            PART_EditTextBox.Visibility = Visibility.Collapsed;
            ResetCrop();
        }

        /// <summary>
        /// A panel's Apply: its named parts give the values of the edit.
        /// </summary>
        private void OnApplyOperation(object sender, RoutedEventArgs e)
        {
            // Source is the panel when the panel raised the event itself; OriginalSource is tried
            // as a second way to find it.
            PhotoEditConcreteOp panel = e.Source as PhotoEditConcreteOp;
            if (panel == null)
            {
                panel = e.OriginalSource as PhotoEditConcreteOp;
            }
            if (panel == null || m_State == null)
            {
                return;
            }
            // Handled is set only once both a panel and a loaded photo are present.
            e.Handled = true;

            EditStep step = null;
            string name = string.Empty;
            // The panel type picks the builder. A builder returns null when its values make no
            // change, for example all sliders at 0, and then nothing is applied and no history
            // entry is made.
            if (panel is PhotoEditConcreteLightOp)
            {
                step = BuildLightStep(panel);
                name = "SID_PhotoLeftEditControl_LightAdjust";
            }
            else if (panel is PhotoEditConcreteColorOp)
            {
                step = BuildColorStep(panel);
                name = "SID_PhotoLeftEditControl_ColorAdjust";
            }
            else if (panel is PhotoEditConcreteCropOp)
            {
                step = BuildCropStep();
                name = "SID_PhotoLeftEditControl_CropAdjust";
            }
            else if (panel is PhotoEditConcreteRotateOp)
            {
                double angle = SliderValue(panel, "RotateAngleSlider", 0);
                // An angle of 0 gives no step, so Apply on an untouched slider adds nothing to the
                // history.
                if (angle != 0)
                {
                    step = delegate(BitmapSource source) { return RotateBitmap(source, angle); };
                }
                name = "SID_PhotoLeftEditControl_RotateAdjust";
            }
            else if (panel is PhotoEditConcreteSizeOp)
            {
                double percent = SliderValue(panel, "SizeSlider", 100);
                // Percent 50 scales by 0.5, turning 4000x3000 into 2000x1500. Exactly 100, or
                // anything not above 0, gives no step.
                if (percent > 0 && percent != 100)
                {
                    step = delegate(BitmapSource source) { return ScaleBitmap(source, percent / 100.0); };
                }
                name = "SID_PhotoLeftEditControl_SizeAdjust";
            }
            else if (panel is PhotoEditConcreteSkinOp)
            {
                step = BuildSkinStep(panel);
                name = "SID_PhotoLeftEditControl_SkinAdjust";
            }
            else if (panel is PhotoEditConcretePhotoEffectOp)
            {
                step = BuildPhotoEffectStep(panel);
                name = "SID_PhotoLeftEditControl_PhotoEffects";
            }
            else if (panel is PhotoEditConcreteTextOp)
            {
                step = BuildTextStep(panel);
                name = "SID_PhotoLeftEditControl_PersonalText";
            }
            else if (panel is PhotoEditConcreteWaterMarkOp)
            {
                step = BuildWaterMarkStep();
                name = "SID_PhotoLeftEditControl_WaterPrint";
            }

            if (step != null)
            {
                // The name is looked up by string ID here, so the history lists the localised
                // operation name.
                ApplyStep(PhoebeGlobalUtil.GetStringByID(name), step);
            }
        }

        private static double SliderValue(FrameworkElement panel, string name, double defaultValue)
        {
            // FindName searches the panel's name scope. A panel without this slider yields the
            // default, which each builder treats as no change.
            Slider slider = panel.FindName(name) as Slider;
            if (slider == null)
            {
                return defaultValue;
            }
            return slider.Value;
        }

        private static object SelectedItem(FrameworkElement panel, string name)
        {
            // Any Selector works, such as a ListBox or a ComboBox; the result is null when the
            // control is missing or nothing is picked.
            Selector selector = panel.FindName(name) as Selector;
            if (selector == null)
            {
                return null;
            }
            return selector.SelectedItem;
        }

        /// <summary>
        /// Brightness raises the gamma (2 at +100, 0.5 at -100); positive highlight and shadow move
        /// the white and black points in, negative ones lift the shadows or damp the highlights.
        /// A quick-set picture takes a gamma step of its own.
        /// </summary>
        private EditStep BuildLightStep(FrameworkElement panel)
        {
            double addLight = SliderValue(panel, "AddLightSlider", 0);
            double highLight = SliderValue(panel, "HighLightSlider", 0);
            double shadow = SliderValue(panel, "ShadowSlider", 0);

            // Worked example: AddLight +50 gives gamma 2^0.5 ≈ 1.414. Shadow -40 multiplies it by
            // 2^0.2 ≈ 1.149 and highlight -40 by 2^-0.2 ≈ 0.871, so those two cancel and gamma
            // stays ≈ 1.414.
            double gamma = Math.Pow(2.0, addLight / 100.0);
            int black = 0;
            int white = 255;
            if (shadow > 0)
            {
                // Positive values move the ends inward: shadow 30 gives black point 30, and
                // highlight 20 gives white point 255 - 20 = 235.
                black = (int)shadow;
            }
            else
            {
                gamma *= Math.Pow(2.0, -shadow / 200.0);
            }
            if (highLight > 0)
            {
                white = 255 - (int)highLight;
            }
            else
            {
                gamma *= Math.Pow(2.0, highLight / 200.0);
            }

            QuickLightSetDataSource quick = SelectedItem(panel, "QuickSetListBox") as QuickLightSetDataSource;
            if (quick != null)
            {
                // FIRST is the darkest, SIXTH the brightest.
                gamma *= 0.6 + 0.25 * (int)quick.EffectType;
            }

            // With no black or white shift and gamma within 0.001 of 1, the step would not change
            // the photo, so none is made.
            if (black == 0 && white == 255 && Math.Abs(gamma - 1.0) < 0.001)
            {
                return null;
            }
            // The values are captured as locals, so the delegate repeats this exact adjustment
            // when BatchOperation reruns it.
            return delegate(BitmapSource source) { return RunEffects(source, MakeBrightnessEffect(black, white, gamma)); };
        }

        /// <summary>
        /// The red, green and blue sliders take from cyan, magenta and yellow; a quick-set light
        /// source adds the shift that neutralises it.
        /// </summary>
        private EditStep BuildColorStep(FrameworkElement panel)
        {
            // Slider signs are flipped: Red +20 becomes cyan -20.
            int cyan = -(int)SliderValue(panel, "RedSlider", 0);
            int magenta = -(int)SliderValue(panel, "GreenSlider", 0);
            int yellow = -(int)SliderValue(panel, "BlueSlider", 0);

            QuickColorSetDataSource quick = SelectedItem(panel, "QuickSetEffectListBox") as QuickColorSetDataSource;
            if (quick != null)
            {
                // Preset shifts add to the slider values. For example, Red +10 with SHADOW gives
                // cyan -10 - 20 = -30 and yellow 0 + 25 = 25.
                switch (quick.EffectType)
                {
                    case QuickColorEnum.SUN:
                        cyan -= 5; yellow += 5;
                        break;
                    case QuickColorEnum.SHADOW:
                        cyan -= 20; yellow += 25;
                        break;
                    case QuickColorEnum.INCANDESCENTLAMP:
                        cyan += 25; yellow -= 30;
                        break;
                    case QuickColorEnum.FLUORESCENTLAMP:
                        magenta += 20;
                        break;
                    case QuickColorEnum.FLASH:
                        cyan -= 10; yellow += 15;
                        break;
                    case QuickColorEnum.CLOUDY:
                        cyan -= 15; yellow += 20;
                        break;
                }
            }

            if (cyan == 0 && magenta == 0 && yellow == 0)
            {
                return null;
            }
            return delegate(BitmapSource source) { return RunEffects(source, new BitmapColorAdjustEffect(new ColorAdjustEffectData(cyan, magenta, yellow))); };
        }

        /// <summary>
        /// Clips the rectangle dragged on the photo.
        /// </summary>
        private EditStep BuildCropStep()
        {
            // Without a dragged rectangle, Apply makes no step.
            if (m_CropPixels.IsEmpty || m_CropPixels.Width <= 0 || m_CropPixels.Height <= 0)
            {
                return null;
            }
            // The rectangle is copied now, so the step keeps cropping the same pixel area after a
            // new drag or in a batch run.
            Int32Rect rect = m_CropPixels;
            return delegate(BitmapSource source)
            {
                // On a photo too small for the rectangle, such as another photo in a batch, the
                // step returns null and that photo is skipped.
                if (rect.X + rect.Width > source.PixelWidth || rect.Y + rect.Height > source.PixelHeight)
                {
                    return null;
                }
                System.Drawing.Bitmap target = new System.Drawing.Bitmap(rect.Width, rect.Height);
                return RunEffects(source, new BitmapClipEffect(new ClipEffectData(rect.X, rect.Y, rect.Width, rect.Height, target)));
            };
        }

        /// <summary>
        /// Softens the skin by blending a blurred copy over the photo (degree = strength, pan size =
        /// blur radius), whitens it through the gamma and tints it with the colour sliders.
        /// </summary>
        private EditStep BuildSkinStep(FrameworkElement panel)
        {
            double panSize = SliderValue(panel, "PanSizeSlider", 0);
            double degree = SliderValue(panel, "SkinDegreeSlider", 0);
            double whiteDegree = SliderValue(panel, "WhiteDegreeSlider", 0);
            int cyan = -(int)SliderValue(panel, "RedSlider", 0);
            int magenta = -(int)SliderValue(panel, "GreenSlider", 0);
            int yellow = -(int)SliderValue(panel, "BlueSlider", 0);

            QuickSkinSetDataSource quick = SelectedItem(panel, "QuickSetSkinListBox") as QuickSkinSetDataSource;
            if (quick != null)
            {
                // Each step of the quick set smooths and whitens a little more.
                int level = (int)quick.EffectType + 1;
                // A quick set raises each value to at least its level, and higher slider values
                // are kept. An enum value of 1 gives level 2, so degree is at least 30, whiteness
                // at least 10 and pan size at least 20.
                degree = Math.Max(degree, 15 * level);
                whiteDegree = Math.Max(whiteDegree, 5 * level);
                panSize = Math.Max(panSize, 10 * level);
            }

            if (degree <= 0 && whiteDegree <= 0 && cyan == 0 && magenta == 0 && yellow == 0)
            {
                return null;
            }
            return delegate(BitmapSource source)
            {
                BitmapSource result = source;
                if (degree > 0)
                {
                    // The blur radius scales with the photo and is at least 1 px: a 3000x2000
                    // photo with pan size 20 gives 2000 * 30 / 2000 = 30 px.
                    double radius = Math.Max(1.0, Math.Min(source.PixelWidth, source.PixelHeight) * (panSize + 10) / 2000.0);
                    // Degree 40 blends the blurred copy at alpha 0.4.
                    result = BlendBlurred(result, radius, degree / 100.0);
                }
                List<BitmapEffect> effects = new List<BitmapEffect>();
                if (result != null && whiteDegree > 0)
                {
                    // Whiteness 20 gives gamma 1.2 with the black and white points left at 0 and
                    // 255.
                    effects.Add(MakeBrightnessEffect(0, 255, 1.0 + whiteDegree / 100.0));
                }
                if (cyan != 0 || magenta != 0 || yellow != 0)
                {
                    effects.Add(new BitmapColorAdjustEffect(new ColorAdjustEffectData(cyan, magenta, yellow)));
                }
                // A failed blur leaves result null, and the whole step fails. An empty effect list
                // makes RunEffects return the blended image as it is.
                return result == null ? null : RunEffects(result, effects.ToArray());
            };
        }

        /// <summary>
        /// The picked look, then the colour sliders.
        /// </summary>
        private EditStep BuildPhotoEffectStep(FrameworkElement panel)
        {
            int cyan = -(int)SliderValue(panel, "RedSlider", 0);
            int magenta = -(int)SliderValue(panel, "GreenSlider", 0);
            int yellow = -(int)SliderValue(panel, "BlueSlider", 0);
            QuickPhotoEffectSetDataSource quick = SelectedItem(panel, "QuickSetEffectListBox") as QuickPhotoEffectSetDataSource;
            // No look and all sliders at 0 means no step.
            if (quick == null && cyan == 0 && magenta == 0 && yellow == 0)
            {
                return null;
            }
            bool bHasLook = quick != null;
            // JAPANESE only fills the variable when no look is picked; bHasLook keeps it from
            // being applied.
            QuickPhotoEffectEnum look = bHasLook ? quick.EffectType : QuickPhotoEffectEnum.JAPANESE;

            return delegate(BitmapSource source)
            {
                BitmapSource result = source;
                if (bHasLook)
                {
                    result = ApplyLook(result, look);
                }
                if (result != null && (cyan != 0 || magenta != 0 || yellow != 0))
                {
                    result = RunEffects(result, new BitmapColorAdjustEffect(new ColorAdjustEffectData(cyan, magenta, yellow)));
                }
                return result;
            };
        }

        /// <summary>
        /// Each look is a fixed chain of the same primitives. An enum value not listed gives null,
        /// so the step fails and the photo is unchanged.
        /// </summary>
        private static BitmapSource ApplyLook(BitmapSource source, QuickPhotoEffectEnum look)
        {
            switch (look)
            {
                case QuickPhotoEffectEnum.CONVERT:
                    return InvertBitmap(source);
                case QuickPhotoEffectEnum.JAPANESE:
                    // light and airy, a little cool
                    return RunEffects(source, MakeBrightnessEffect(0, 235, 1.3),
                        new BitmapColorAdjustEffect(new ColorAdjustEffectData(10, 0, -5)));
                case QuickPhotoEffectEnum.CLASSICLOMO:
                    // hard contrast, warm
                    return RunEffects(source, MakeBrightnessEffect(25, 230, 0.9),
                        new BitmapColorAdjustEffect(new ColorAdjustEffectData(-10, 0, 15)));
                case QuickPhotoEffectEnum.DREAM:
                    {
                        // The blur radius is 1% of the shorter side, but at least 2 px: a shorter
                        // side of 800 px gives 8.
                        BitmapSource soft = BlendBlurred(source, Math.Max(2.0, Math.Min(source.PixelWidth, source.PixelHeight) / 100.0), 0.5);
                        return soft == null ? null : RunEffects(soft, MakeBrightnessEffect(0, 255, 1.2));
                    }
                case QuickPhotoEffectEnum.OLD:
                    {
                        // Going through Gray8 drops the colour. Converting back to Bgra32 restores
                        // the layout loaded photos have, and the colour shift then tints the grey.
                        FormatConvertedBitmap grey = new FormatConvertedBitmap(source, PixelFormats.Gray8, null, 0);
                        FormatConvertedBitmap back = new FormatConvertedBitmap(grey, PixelFormats.Bgra32, null, 0);
                        back.Freeze();
                        return RunEffects(back, new BitmapColorAdjustEffect(new ColorAdjustEffectData(-20, 0, 40)));
                    }
                case QuickPhotoEffectEnum.RETRO:
                    return RunEffects(source, MakeBrightnessEffect(10, 240, 0.95),
                        new BitmapColorAdjustEffect(new ColorAdjustEffectData(-15, 10, 25)));
                default:
                    return null;
            }
        }

        /// <summary>
        /// The typed text (and the picked art-text picture) at the clicked point, or the middle,
        /// in the picked font, size, colour and opacity. Sizes are as seen on screen.
        /// </summary>
        private EditStep BuildTextStep(FrameworkElement panel)
        {
            string text = PART_EditTextBox.Text;
            ArtFontDisplayDataSource art = SelectedItem(panel, "ArtTextsListBox") as ArtFontDisplayDataSource;
            // An art picture whose file is missing is ignored; with no text and no usable art,
            // Apply does nothing.
            string artPath = (art != null && File.Exists(art.ArtFontImgPath)) ? art.ArtFontImgPath : null;
            if (string.IsNullOrEmpty(text) && artPath == null)
            {
                return null;
            }

            FontFamily family = new FontFamily("Arial");
            FontFamilyListItem familyItem = SelectedItem(panel, "TextTypeComb") as FontFamilyListItem;
            if (familyItem != null)
            {
                family = familyItem.FontFamily;
            }
            double size = 24;
            FontSizeListItem sizeItem = SelectedItem(panel, "TextSizeComb") as FontSizeListItem;
            if (sizeItem != null)
            {
                // TryParse overwrites size with 0 when the item's text is not a number, so the 24
                // holds only when no size item is picked.
                double.TryParse(sizeItem.ToString(), out size);
            }
            // The colour sliders give the default colour; a colour picked in the combo box
            // replaces it.
            Color color = SliderColor(panel);
            FontColorComboBoxItem colorItem = SelectedItem(panel, "TextColorComb") as FontColorComboBoxItem;
            if (colorItem != null && colorItem.FontColor != null)
            {
                color = colorItem.FontColor.Color;
            }
            double opacity = SliderValue(panel, "OpacitySlider", 100) / 100.0;
            // scale turns on-screen units into photo pixels, so text and art keep the size they
            // appear to have on screen. A 4000 px photo shown 1000 wide gives scale 4, and 24 pt
            // text becomes 24 * 96/72 * 4 = 128 px.
            double scale = ScreenToPixel();
            // The click state is copied now, so the step keeps its position when BatchOperation
            // reruns it.
            bool bPlaced = m_bTextPlaced;
            Point at = m_TextPixel;

            return delegate(BitmapSource source)
            {
                int width = source.PixelWidth;
                int height = source.PixelHeight;
                DrawingVisual visual = new DrawingVisual();
                using (DrawingContext dc = visual.RenderOpen())
                {
                    // The photo is drawn first at its pixel size, then art and text go on top
                    // inside the opacity push; Pop ends the opacity before the visual is closed.
                    dc.DrawImage(source, new Rect(0, 0, width, height));
                    dc.PushOpacity(opacity);
                    // Art and text are both centred on this point: each rectangle starts half its
                    // size up and to the left of it.
                    Point origin = bPlaced ? at : new Point(width / 2.0, height / 2.0);
                    if (artPath != null)
                    {
                        BitmapSource artImage = LoadBitmap(artPath);
                        if (artImage != null)
                        {
                            double artWidth = artImage.PixelWidth * scale;
                            double artHeight = artImage.PixelHeight * scale;
                            dc.DrawImage(artImage, new Rect(origin.X - artWidth / 2, origin.Y - artHeight / 2, artWidth, artHeight));
                        }
                    }
                    if (!string.IsNullOrEmpty(text))
                    {
                        SolidColorBrush brush = new SolidColorBrush(color);
                        FormattedText formatted = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight, new Typeface(family, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                            size * 96.0 / 72.0 * scale, brush);
                        dc.DrawText(formatted, new Point(origin.X - formatted.Width / 2, origin.Y - formatted.Height / 2));
                    }
                    dc.Pop();
                }
                // The result has the same pixel size as the input but is Pbgra32 at 96 dpi, as
                // RenderVisual makes it.
                return RenderVisual(visual, width, height);
            };
        }

        /// <summary>
        /// The program's watermark bar (PhoebeGlobalImage.AddWaterMarkText) with the typed text,
        /// remembered in the account's used watermark texts.
        /// </summary>
        private EditStep BuildWaterMarkStep()
        {
            // Empty or spaces-only text gives no step. The text is stored in the used list as soon
            // as the step is built, before it is applied.
            string text = PART_EditTextBox.Text == null ? string.Empty : PART_EditTextBox.Text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            RememberWaterMarkText(text);
            return delegate(BitmapSource source)
            {
                // The drawing works on a System.Drawing copy, which finally disposes whether or
                // not the watermark was drawn.
                System.Drawing.Bitmap bitmap = PhoebeGlobalUtil.ConvertBitmapSourceToBitmap(source);
                if (bitmap == null)
                {
                    return null;
                }
                try
                {
                    bool bDrawn;
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        bDrawn = PhoebeGlobalImage.AddWaterMarkText(g, text, bitmap.Width, bitmap.Height, false);
                    }
                    // When AddWaterMarkText reports that nothing was drawn, the step yields null
                    // and no history entry is made.
                    return bDrawn ? PhoebeGlobalUtil.ConvertBitmapToBitmapSource(bitmap) : null;
                }
                finally
                {
                    bitmap.Dispose();
                }
            };
        }

        private static string GetLastWaterMarkText()
        {
            // Used texts are kept per account, so with no user name there is nothing to load or
            // save.
            if (string.IsNullOrEmpty(AccountInfo.m_sFullusername))
            {
                return string.Empty;
            }
            AddWaterMarkAssistant.UniqueInstance.LoadUsedWaterMarkText(AccountInfo.m_sFullusername);
            List<string> used = AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList;
            // The last entry is the most recent, because RememberWaterMarkText moves each used
            // text to the end.
            return used.Count > 0 ? used[used.Count - 1] : string.Empty;
        }

        private static void RememberWaterMarkText(string text)
        {
            if (string.IsNullOrEmpty(AccountInfo.m_sFullusername))
            {
                return;
            }
            List<string> used = AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList;
            // Remove then Add keeps each text once and moves a reused one to the end: [a, b, c]
            // plus a gives [b, c, a].
            used.Remove(text);
            used.Add(text);
            try
            {
                // A failed save is only logged, and the watermark step is still returned.
                AddWaterMarkAssistant.UniqueInstance.SaveUsedWaterMarkText(AccountInfo.m_sFullusername);
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, false);
            }
        }

        /// <summary>
        /// -100..100 on each slider maps to 0..255.
        /// </summary>
        private static Color SliderColor(FrameworkElement panel)
        {
            return Color.FromRgb(ToByte(SliderValue(panel, "RedSlider", 0)), ToByte(SliderValue(panel, "GreenSlider", 0)),
                ToByte(SliderValue(panel, "BlueSlider", 0)));
        }

        private static byte ToByte(double sliderValue)
        {
            // -100 gives 0, 0 gives 127 (127.5 truncated by the cast), and 100 gives 255; values
            // outside the slider range are clamped to 0..255.
            return (byte)Math.Max(0, Math.Min(255, (sliderValue + 100) * 255 / 200));
        }
        #endregion

        #region 像素操作
        private static BitmapEffect MakeBrightnessEffect(int black, int white, double gamma)
        {
            BrightnessAdjustEffectData data = new BrightnessAdjustEffectData(black, white, 1);
            data.Gamma = gamma;
            return new BitmapBrightnessAdjustEffect(data);
        }

        /// <summary>
        /// Runs the effects one after the other through EditOperation on the UI thread; null when
        /// one fails.
        /// </summary>
        private static BitmapSource RunEffects(BitmapSource source, params BitmapEffect[] effects)
        {
            BitmapSource result = source;
            foreach (BitmapEffect effect in effects)
            {
                BitmapSource output = null;
                // SetUIBitmapCache is a static call, so the input reaches the operation through
                // state held outside this method. It is set again before each effect, so each
                // effect works on the previous one's output.
                EditOperation.SetUIBitmapCache(result);
                EditOperation operation = new EditOperation(effect);
                operation.Completed += delegate(object sender, EditOperationEventArgs e)
                {
                    if (e.Result == OptResult.S_SUCC)
                    {
                        output = e.OutputBitmap;
                    }
                };
                // output is read only after StartOperation returns, so an effect counts only if
                // Completed with S_SUCC has already run by then. A false start, a failed result or
                // a missing output makes the whole chain return null.
                if (!operation.StartOperation(EditOptRunMode.ThreadPool) || output == null)
                {
                    return null;
                }
                result = output;
            }
            return result;
        }

        /// <summary>
        /// Blends a blurred copy over the photo through ImageBlendOperation.
        /// </summary>
        private static BitmapSource BlendBlurred(BitmapSource source, double radius, double alpha)
        {
            int width = source.PixelWidth;
            int height = source.PixelHeight;
            DrawingVisual visual = new DrawingVisual();
            // The blur is set as the visual's Effect and becomes part of the pixels when
            // RenderVisual renders it.
            System.Windows.Media.Effects.BlurEffect blur = new System.Windows.Media.Effects.BlurEffect();
            blur.Radius = radius;
            visual.Effect = blur;
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawImage(source, new Rect(0, 0, width, height));
            }
            BitmapSource blurred = RenderVisual(visual, width, height);

            // The blend works on System.Drawing copies: dst gets the blurred pixels mixed in at
            // alpha and is turned back into a BitmapSource before finally disposes both copies.
            System.Drawing.Bitmap dst = PhoebeGlobalUtil.ConvertBitmapSourceToBitmap(source);
            System.Drawing.Bitmap src = PhoebeGlobalUtil.ConvertBitmapSourceToBitmap(blurred);
            try
            {
                if (dst == null || src == null)
                {
                    return null;
                }
                // Alpha is clamped to 0..1, so a skin degree above 100 acts like 100.
                ImageBlendOperation blend = new ImageBlendOperation(dst, src, 0, 0, width, height, Math.Max(0.0, Math.Min(1.0, alpha)));
                return blend.ExecuteOperation() ? PhoebeGlobalUtil.ConvertBitmapToBitmapSource(dst) : null;
            }
            finally
            {
                if (dst != null)
                {
                    dst.Dispose();
                }
                if (src != null)
                {
                    src.Dispose();
                }
            }
        }

        /// <summary>
        /// Rotates about the centre onto a white canvas big enough for the turned photo.
        /// </summary>
        private static BitmapSource RotateBitmap(BitmapSource source, double angle)
        {
            int width = source.PixelWidth;
            int height = source.PixelHeight;
            // Abs makes negative angles and angles past 90 degrees size the canvas correctly. For
            // example, 1000x500 at 30 degrees gives ceil(866.03 + 250) = 1117 by ceil(500 +
            // 433.01) = 934.
            double radians = angle * Math.PI / 180.0;
            double cos = Math.Abs(Math.Cos(radians));
            double sin = Math.Abs(Math.Sin(radians));
            int newWidth = (int)Math.Ceiling(width * cos + height * sin);
            int newHeight = (int)Math.Ceiling(width * sin + height * cos);

            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                // White fills the corners the turned photo leaves uncovered. The photo is centred
                // on the new canvas and rotated about that centre.
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, newWidth, newHeight));
                dc.PushTransform(new RotateTransform(angle, newWidth / 2.0, newHeight / 2.0));
                dc.DrawImage(source, new Rect((newWidth - width) / 2.0, (newHeight - height) / 2.0, width, height));
                dc.Pop();
            }
            return RenderVisual(visual, newWidth, newHeight);
        }

        private static BitmapSource ScaleBitmap(BitmapSource source, double scale)
        {
            // A scale that leaves a side under one pixel returns null; for example, 10% of an
            // image 5 px tall gives 0.
            if ((int)(source.PixelWidth * scale) < 1 || (int)(source.PixelHeight * scale) < 1)
            {
                return null;
            }
            TransformedBitmap scaled = new TransformedBitmap(source, new ScaleTransform(scale, scale));
            scaled.Freeze();
            return scaled;
        }

        private static BitmapSource InvertBitmap(BitmapSource source)
        {
            // Converting again guarantees Bgra32, so each pixel is four bytes in the order B, G,
            // R, A and the stride is width * 4.
            FormatConvertedBitmap bgra = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
            int stride = bgra.PixelWidth * 4;
            byte[] pixels = new byte[stride * bgra.PixelHeight];
            bgra.CopyPixels(pixels, stride, 0);
            // Only the first three bytes of each pixel are inverted; alpha at i + 3 is kept.
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = (byte)(255 - pixels[i]);
                pixels[i + 1] = (byte)(255 - pixels[i + 1]);
                pixels[i + 2] = (byte)(255 - pixels[i + 2]);
            }
            BitmapSource inverted = BitmapSource.Create(bgra.PixelWidth, bgra.PixelHeight, 96, 96, PixelFormats.Bgra32, null, pixels, stride);
            inverted.Freeze();
            return inverted;
        }

        private static BitmapSource RenderVisual(Visual visual, int width, int height)
        {
            // RenderTargetBitmap takes Pbgra32. The width and height are in pixels at 96 dpi, so
            // one drawing unit equals one pixel.
            RenderTargetBitmap target = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            target.Render(visual);
            target.Freeze();
            return target;
        }
        #endregion

        #region 步骤与保存
        /// <summary>
        /// Applies a step to the shown photo; the photo before it goes on the undo stack.
        /// </summary>
        private void ApplyStep(string name, EditStep step)
        {
            BitmapSource result = null;
            try
            {
                // Any exception from a step is logged and treated like a null result.
                result = step(m_State.Current);
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, false);
            }
            if (result == null)
            {
                // A failed step leaves the photo, the history and the last step for the batch
                // unchanged.
                return;
            }
            m_State.UndoSteps.Push(m_State.Current);
            m_State.UndoNames.Add(name);
            // A new step clears redo, so steps undone before it can no longer be redone.
            m_State.RedoSteps.Clear();
            m_State.RedoNames.Clear();
            m_State.Current = result;
            // Only a step that succeeded becomes the one BatchOperation repeats.
            m_LastStep = step;
            m_bComparing = false;
            ShowCurrent();
        }

        private void Undo()
        {
            if (m_State == null || m_State.UndoSteps.Count == 0)
            {
                return;
            }
            // The last undo name moves to RedoNames together with the image, keeping each image
            // stack level with its names.
            m_State.RedoSteps.Push(m_State.Current);
            m_State.RedoNames.Push(m_State.UndoNames[m_State.UndoNames.Count - 1]);
            m_State.UndoNames.RemoveAt(m_State.UndoNames.Count - 1);
            m_State.Current = m_State.UndoSteps.Pop();
            ShowCurrent();
        }

        private void Redo()
        {
            if (m_State == null || m_State.RedoSteps.Count == 0)
            {
                return;
            }
            m_State.UndoSteps.Push(m_State.Current);
            m_State.UndoNames.Add(m_State.RedoNames.Pop());
            m_State.Current = m_State.RedoSteps.Pop();
            ShowCurrent();
        }

        /// <summary>
        /// Lists the applied steps; picking one undoes the steps after it.
        /// </summary>
        private void ShowHistory()
        {
            if (m_State == null || m_State.UndoNames.Count == 0)
            {
                return;
            }
            ContextMenu menu = new ContextMenu();
            for (int i = 0; i < m_State.UndoNames.Count; i++)
            {
                MenuItem item = new MenuItem();
                item.Header = (i + 1).ToString() + ". " + m_State.UndoNames[i];
                // Tag holds how many steps to keep: picking item 2 of 5 undoes until two names
                // remain.
                item.Tag = i + 1;
                item.Click += new RoutedEventHandler(HistoryItem_Click);
                menu.Items.Add(item);
            }
            menu.PlacementTarget = PART_ToolBar;
            menu.IsOpen = true;
        }

        private void HistoryItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null || m_State == null)
            {
                return;
            }
            int count = (int)item.Tag;
            // Undoing one step at a time fills the redo stack in order, so Redo can step forward
            // again through the removed steps.
            while (m_State.UndoNames.Count > count)
            {
                Undo();
            }
        }

        /// <summary>
        /// Goes back to the photo as read from the file, as a step that can be undone.
        /// </summary>
        private void BackToOriginal()
        {
            // This is a reference comparison. No step is made while the shown image is the very
            // object read from the file, as right after loading or after going back to it.
            if (m_State == null || m_State.Current == m_State.Original)
            {
                return;
            }
            BitmapSource original = m_State.Original;
            // The delegate ignores its input and returns the stored original. The old Current goes
            // onto the undo stack, so going back can itself be undone.
            ApplyStep(PhoebeGlobalUtil.GetStringByID("SID_PhotoEdit_Original"), delegate(BitmapSource source) { return original; });
        }

        /// <summary>
        /// Shows the original and the edited photo in turn.
        /// </summary>
        private void ComparePhoto()
        {
            if (m_State == null)
            {
                return;
            }
            // Compare toggles between Original and Current without touching the history.
            m_bComparing = !m_bComparing;
            ShowCurrent();
        }

        private void SavePhoto()
        {
            if (m_State == null || string.IsNullOrEmpty(m_sCurrentPath))
            {
                return;
            }
            // Save overwrites the photo's own file, and ResetImage runs only after the write
            // succeeded.
            if (SaveBitmap(m_State.Current, m_sCurrentPath))
            {
                EditPhoto current = FManagerDatas.s_EditBrowsePhotoDataSource.CurrentPhoto;
                if (current != null && current.PhotoProperty != null)
                {
                    current.PhotoProperty.ResetImage();
                }
            }
        }

        private void SavePhotoAs()
        {
            if (m_State == null)
            {
                return;
            }
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "JPEG (*.jpg)|*.jpg|PNG (*.png)|*.png|BMP (*.bmp)|*.bmp|GIF (*.gif)|*.gif";
            // The dialog starts beside the current photo with its base name; the extension of the
            // saved name decides the encoder in SaveBitmap.
            dialog.FileName = Path.GetFileNameWithoutExtension(m_sCurrentPath);
            dialog.InitialDirectory = Path.GetDirectoryName(m_sCurrentPath);
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                SaveBitmap(m_State.Current, dialog.FileName);
            }
        }

        /// <summary>
        /// Writes through a temporary file beside the target; the encoder follows the extension.
        /// </summary>
        private static bool SaveBitmap(BitmapSource image, string path)
        {
            // Any extension other than .png, .bmp or .gif, including .jpe and .jfif, gets the JPEG
            // encoder at quality 95.
            string ext = Path.GetExtension(path).ToLower();
            BitmapEncoder encoder;
            if (ext == ".png")
            {
                encoder = new PngBitmapEncoder();
            }
            else if (ext == ".bmp")
            {
                encoder = new BmpBitmapEncoder();
            }
            else if (ext == ".gif")
            {
                encoder = new GifBitmapEncoder();
            }
            else
            {
                JpegBitmapEncoder jpeg = new JpegBitmapEncoder();
                jpeg.QualityLevel = 95;
                encoder = jpeg;
            }
            // Encoding into path + .tmp first means a failed encode leaves the old file in place;
            // the old file is deleted only after the temp file is complete.
            string temp = path + ".tmp";
            try
            {
                encoder.Frames.Add(BitmapFrame.Create(image));
                using (FileStream stream = new FileStream(temp, FileMode.Create, FileAccess.Write))
                {
                    encoder.Save(stream);
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                File.Move(temp, path);
                return true;
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, false);
                // On failure the temp file is removed and false is returned; callers get no other
                // report.
                if (File.Exists(temp))
                {
                    File.Delete(temp);
                }
                return false;
            }
        }

        /// <summary>
        /// Opens more photos into the browse list and shows the first of them.
        /// </summary>
        private void OpenPhoto()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Images|*.jpg;*.jpeg;*.jpe;*.jfif;*.png;*.bmp;*.gif";
            dialog.Multiselect = true;
            if (dialog.ShowDialog(Window.GetWindow(this)) != true)
            {
                return;
            }
            EditBrowsePhotoDataSource browse = FManagerDatas.s_EditBrowsePhotoDataSource;
            // first marks where the added photos start: with 4 photos already listed, the first
            // one added gets index 4 and becomes current.
            int first = -1;
            foreach (string path in dialog.FileNames)
            {
                if (IsEditable(path))
                {
                    if (first < 0)
                    {
                        first = browse.EditDataSource.Count;
                    }
                    browse.EditDataSource.Add(new EditPhoto(new Photo(path, AlbumType.Local)));
                }
            }
            if (first >= 0)
            {
                browse.Index = first;
            }
        }

        /// <summary>
        /// Applies the last step to every other photo of the browse list and writes the results,
        /// under the same names, into a folder the user picks.
        /// </summary>
        private void BatchOperation()
        {
            if (m_LastStep == null)
            {
                return;
            }
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // The wait cursor is cleared in finally, even when a step throws.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                foreach (EditPhoto photo in FManagerDatas.s_EditBrowsePhotoDataSource.EditDataSource)
                {
                    if (photo.PhotoProperty == null)
                    {
                        continue;
                    }
                    string path = photo.PhotoProperty.FilePath;
                    EditState state;
                    // A photo with state uses its current, possibly edited, image; the others are
                    // read from their files.
                    BitmapSource source = m_States.TryGetValue(path, out state) ? state.Current : LoadBitmap(path);
                    if (source == null)
                    {
                        continue;
                    }
                    // The shown photo already has the last step applied, so it is written as it is
                    // rather than getting the step twice.
                    BitmapSource result = string.Equals(path, m_sCurrentPath, StringComparison.OrdinalIgnoreCase) ? source : m_LastStep(source);
                    if (result != null)
                    {
                        // Each result keeps its file name in the chosen folder. A file of the same
                        // name there is replaced, and a failed write is only logged.
                        SaveBitmap(result, Path.Combine(dialog.SelectedPath, Path.GetFileName(path)));
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion

        #region 裁剪与文字位置
        private double ScreenToPixel()
        {
            BitmapSource shown = PART_EditImage.Source as BitmapSource;
            if (shown == null || PART_EditImage.ActualWidth <= 0)
            {
                return 1.0;
            }
            // This is photo pixels per on-screen unit, from the shown source's pixel width over
            // the image control's width. It is 1.0 when nothing is shown or the control is not
            // laid out yet.
            return shown.PixelWidth / PART_EditImage.ActualWidth;
        }

        private void ResetCrop()
        {
            m_bCropDragging = false;
            m_CropPixels = Int32Rect.Empty;
            PART_CropRect.Visibility = Visibility.Collapsed;
        }

        private void EditImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!m_bPanelOpen || m_State == null)
            {
                return;
            }
            Point point = e.GetPosition(PART_EditImage);
            if (m_CurrentOp == PhotoEditOptTypes.CROP)
            {
                m_CropStart = point;
                m_bCropDragging = true;
                // Capturing the mouse keeps MouseMove and MouseLeftButtonUp coming to the image
                // while the drag goes outside it.
                PART_EditImage.CaptureMouse();
                UpdateCrop(point);
                e.Handled = true;
            }
            else if (m_CurrentOp == PhotoEditOptTypes.TEXT)
            {
                double scale = ScreenToPixel();
                // The text position is stored in photo pixels, so the text lands on the same spot
                // of the photo whatever its display size.
                m_TextPixel = new Point(point.X * scale, point.Y * scale);
                m_bTextPlaced = true;
                e.Handled = true;
            }
        }

        private void EditImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bCropDragging)
            {
                UpdateCrop(e.GetPosition(PART_EditImage));
            }
        }

        private void EditImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_bCropDragging)
            {
                UpdateCrop(e.GetPosition(PART_EditImage));
                m_bCropDragging = false;
                PART_EditImage.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Draws the dragged rectangle (kept inside the photo) and keeps it in the photo's pixels.
        /// </summary>
        private void UpdateCrop(Point end)
        {
            Rect bounds = new Rect(0, 0, PART_EditImage.ActualWidth, PART_EditImage.ActualHeight);
            Rect rect = new Rect(m_CropStart, end);
            // Clipping to the image bounds keeps the crop inside the photo; a drag wholly outside
            // gives an empty rect and clears the crop.
            rect.Intersect(bounds);
            if (rect.IsEmpty)
            {
                m_CropPixels = Int32Rect.Empty;
                PART_CropRect.Visibility = Visibility.Collapsed;
                return;
            }
            // The overlay rectangle lives on PART_CropCanvas, so its corner is translated from
            // image coordinates to canvas coordinates.
            Point topLeft = PART_EditImage.TranslatePoint(rect.TopLeft, PART_CropCanvas);
            Canvas.SetLeft(PART_CropRect, topLeft.X);
            Canvas.SetTop(PART_CropRect, topLeft.Y);
            PART_CropRect.Width = rect.Width;
            PART_CropRect.Height = rect.Height;
            PART_CropRect.Visibility = Visibility.Visible;

            double scale = ScreenToPixel();
            // At scale 4, a 200x100 drag becomes 800x400 photo pixels; the int casts cut off any
            // fractions.
            m_CropPixels = new Int32Rect((int)(rect.X * scale), (int)(rect.Y * scale), (int)(rect.Width * scale), (int)(rect.Height * scale));
        }
        #endregion

        #region 移除
        private void ReturnPhoebe()
        {
            // Raises RemoveControlEvent for the overlay; OnRemoveControl then lets go of the
            // browse list and states.
            RaiseEventImpl(PhotoControlBase.RemoveControlEvent);
        }

        /// <summary>
        /// Lets go of the browse list when the overlay (or a panel in it) asks to be taken away.
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            // Unsubscribing first means any PropertyChanged that the Clear and Index changes below
            // raise no longer reaches LoadCurrentPhoto.
            FManagerDatas.s_EditBrowsePhotoDataSource.PropertyChanged -= EditBrowse_PropertyChanged;
            FManagerDatas.s_EditBrowsePhotoDataSource.EditDataSource.Clear();
            FManagerDatas.s_EditBrowsePhotoDataSource.Index = -1;
            // Dropping every state lets go of all unsaved edits and their undo images.
            m_States.Clear();
            m_State = null;
        }
        #endregion
    }
}
