/*
 * Two bindable sources for the left-hand edit menus. One lists the basic edits (rotate, crop,
 * size, light, colour, skin) and the other the personal touches (text, watermark, photo effect).
 * Each constructor calls Init, which sets a fresh ObservableCollection and adds one item per
 * operation in a fixed order; bound lists show that order. Every item gets the shared
 * "Image_Phoebe" icon from the application resources and a localised name looked up by string ID.
 * A running WPF Application with those resources is therefore needed when either source is
 * constructed.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoLeftBasicEditsDataSource : DependencyObject 
    {
        /// <summary>
        /// Registered with no default value, so the collection is created per instance in Init. A
        /// collection given as a metadata default would be shared by every instance.
        /// </summary>
        public static readonly DependencyProperty BasicEditsProperty =
            DependencyProperty.Register("BasicEdits", typeof(ObservableCollection<PhotoLeftItemDataSource>), typeof(PhotoLeftBasicEditsDataSource));

        public PhotoLeftBasicEditsDataSource()
        {
            Init();
        }

        public ObservableCollection<PhotoLeftItemDataSource> BasicEdits
        {
            get
            {
                return (ObservableCollection<PhotoLeftItemDataSource>)GetValue(BasicEditsProperty);
            }
            set
            {
                SetValue(BasicEditsProperty, value);
            }
        }

        private void Init()
        {
            // Set through the dependency property, so any bindings already attached see the new
            // collection.
            BasicEdits = new ObservableCollection<PhotoLeftItemDataSource>();
            PhotoLeftItemDataSource menuItem = new PhotoLeftItemDataSource();
            menuItem.OpType = PhotoEditOptTypes.ROTATE;
            // The "as" cast yields a null icon if the resource is missing or is not an
            // ImageSource.
            menuItem.OpIcon = Application.Current.Resources["Image_Phoebe"] as ImageSource;
            menuItem.OpName = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_RotateAdjust");
            BasicEdits.Add(menuItem);

            // A new item is needed for each entry; reusing the previous object would add the same
            // instance twice and overwrite its values.
            menuItem = new PhotoLeftItemDataSource();
            menuItem.OpType = PhotoEditOptTypes.CROP;
            menuItem.OpIcon = Application.Current.Resources["Image_Phoebe"] as ImageSource;
            menuItem.OpName = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_CropAdjust");

            BasicEdits.Add(menuItem);

            menuItem = new PhotoLeftItemDataSource();
            menuItem.OpType = PhotoEditOptTypes.SIZE;
            menuItem.OpIcon = Application.Current.Resources["Image_Phoebe"] as ImageSource;
            menuItem.OpName = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_SizeAdjust");
            BasicEdits.Add(menuItem);

            menuItem = new PhotoLeftItemDataSource();
            menuItem.OpType = PhotoEditOptTypes.LIGHT;
            menuItem.OpIcon = Application.Current.Resources["Image_Phoebe"] as ImageSource;
            menuItem.OpName = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_LightAdjust");
            BasicEdits.Add(menuItem);

            menuItem = new PhotoLeftItemDataSource();
            menuItem.OpType = PhotoEditOptTypes.COLOR;
            menuItem.OpIcon = Application.Current.Resources["Image_Phoebe"] as ImageSource;
            menuItem.OpName = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_ColorAdjust");
            BasicEdits.Add(menuItem);

            menuItem = new PhotoLeftItemDataSource();
            menuItem.OpType = PhotoEditOptTypes.SKIN;
            menuItem.OpIcon = Application.Current.Resources["Image_Phoebe"] as ImageSource;
            menuItem.OpName = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_SkinAdjust");
            BasicEdits.Add(menuItem);
        }
    }

    public class PhotoLeftPersonalitiesDataSource : DependencyObject
    {
        /// <summary>
        /// Registered with no default, like BasicEditsProperty, so each instance gets its own
        /// collection from Init.
        /// </summary>
        public static readonly DependencyProperty PersonalitiesProperty =
            DependencyProperty.Register("Personalities", typeof(ObservableCollection<PhotoLeftItemDataSource>), typeof(PhotoLeftPersonalitiesDataSource));

        public PhotoLeftPersonalitiesDataSource()
        {
            Init();
        }

        public ObservableCollection<PhotoLeftItemDataSource> Personalities
        {
            get
            {
                return (ObservableCollection<PhotoLeftItemDataSource>)GetValue(PersonalitiesProperty);
            }
            set
            {
                SetValue(PersonalitiesProperty, value);
            }
        }

        private void Init()
        {
            // The three personal-touch entries are added in display order: text, watermark, then
            // photo effect.
            Personalities = new ObservableCollection<PhotoLeftItemDataSource>();
            PhotoLeftItemDataSource menuItem = new PhotoLeftItemDataSource();
            menuItem.OpType = PhotoEditOptTypes.TEXT;
            menuItem.OpIcon = Application.Current.Resources["Image_Phoebe"] as ImageSource;
            menuItem.OpName = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_PersonalText");
            Personalities.Add(menuItem);

            menuItem = new PhotoLeftItemDataSource();
            menuItem.OpType = PhotoEditOptTypes.WATERMARK;
            menuItem.OpIcon = Application.Current.Resources["Image_Phoebe"] as ImageSource;
            menuItem.OpName = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_WaterPrint");
            Personalities.Add(menuItem);

            menuItem = new PhotoLeftItemDataSource();
            menuItem.OpType = PhotoEditOptTypes.PHOTOEFFECT;
            menuItem.OpIcon = Application.Current.Resources["Image_Phoebe"] as ImageSource;
            menuItem.OpName = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_PhotoEffects");
            Personalities.Add(menuItem);
        }
    }
}
