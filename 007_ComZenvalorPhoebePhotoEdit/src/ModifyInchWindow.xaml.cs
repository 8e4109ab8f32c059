/*
 * Dialog for choosing which print sizes apply to a photo and how many copies of each. On load it
 * labels the size check boxes from FManagerDatas.sg_PhotoPrintParamItemList. When exactly one
 * photo is selected in the current list, it also pre-checks every size that the all-photos list
 * records for that photo. Clicking a box keeps each count at least 1 while checked and at 0 while
 * unchecked. OK reports checked sizes through AddSelectedPhoto and then, if any were checked,
 * unchecked sizes through DeleteSelectedPhoto. Both buttons close with the hide animation, and
 * IsOKButtonProperty records which one was pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
	public partial class ModifyInchWindow : AnimationWindow
	{
		/// <summary>
		/// Callbacks invoked by ModiInchandCount, where the PhotoSize argument is a row's index in
		/// RulyStackPanel cast to the enum.
		/// </summary>
		public delegate void AddSelectedPhotoDelegate(PhotoSize photosize,int count);
		public delegate void DeleteSelectedPhotoDelegate(PhotoSize photosize);

		public AddSelectedPhotoDelegate AddSelectedPhoto;
		public DeleteSelectedPhotoDelegate DeleteSelectedPhoto;

		private PrintListView m_printCurListView;
		private PrintListView m_printAllListView;

		public ModifyInchWindow(PrintListView printCurListView,PrintListView printAllListView)
		{
			this.InitializeComponent();
			m_printCurListView=printCurListView;
			m_printAllListView=printAllListView;
		}

		private void HideCanelChooseSizeAndPaperButton_Click(object sender,RoutedEventArgs e)
		{
			// Marks the dialog as cancelled before closing, so a reader of IsOKButtonProperty sees
			// false.
			this.IsOKButtonProperty=false;
			CloseLoginDialogAnimation();
		}

		private void HideOKChooseSizeAndPaperButton_Click(object sender,RoutedEventArgs e)
		{
			ModiInchandCount();
			CloseLoginDialogAnimation();						
		}

		/// <summary>
		/// Assumes RulyStackPanel's rows are in PhotoSize order, with child 0 of each row a
		/// CheckBox and child 1 a PrintPhotoComboBox. For example, if rows 0 and 3 are checked with
		/// counts 2 and 1, AddSelectedPhoto receives ((PhotoSize)0, 2) and ((PhotoSize)3, 1), and
		/// DeleteSelectedPhoto then receives every other row's index.
		/// </summary>
		private void ModiInchandCount()
		{
			this.IsOKButtonProperty=true;
			// If no row is checked, the method returns before the delete loop, so clearing every
			// box makes no DeleteSelectedPhoto call.
			bool bModifyPhoto=false;
			// DeleteSelectedPhoto is only called inside this block, so nothing is reported when
			// AddSelectedPhoto is unset.
			if(AddSelectedPhoto!=null)
			{		
				int i=0;
				foreach(StackPanel stackPanel in RulyStackPanel.Children)
				{
					CheckBox checkBox=stackPanel.Children[0] as CheckBox;
					if(checkBox.IsChecked==true)
					{
						int ncount=((RulyStackPanel.Children[i] as StackPanel).Children[1] as PrintPhotoComboBox).Value;
						AddSelectedPhoto((PhotoSize)i,ncount);
						bModifyPhoto=true;
					}
					i++;
				}

				if(!bModifyPhoto)
					return ;

				int j=0;
				foreach(StackPanel stackPanel in RulyStackPanel.Children)
				{
					CheckBox checkBox=stackPanel.Children[0] as CheckBox;
					// Comparing with false, like the earlier comparison with true, means a row
					// whose IsChecked is null is neither added nor deleted.
					if(checkBox.IsChecked==false)
					{
						DeleteSelectedPhoto((PhotoSize)j);
					}
					j++;
				}
			}	
		}

		private void CloseLoginDialogAnimation()
		{
			base.HideWindowAnimation();
		}

		/// <summary>
		/// Sets each size check box's label to "Desc (W cm × H cm)". Paper types without a matching
		/// box are skipped, and a null list leaves every label unchanged.
		/// </summary>
		private void SetRulyDisplay()
		{
			if(FManagerDatas.sg_PhotoPrintParamItemList==null)
				return ;

			foreach(PhotoPrintParamItem item in FManagerDatas.sg_PhotoPrintParamItemList)
			{
				switch(item.Type)
				{
				case _PaperScale._PS_6_INCH:
					this.SixInchCheckBox.Content=string.Format("{0} ({1}cm × {2}cm)",item.Desc,item.CmWidth,item.CmHeight);
					break;
				case _PaperScale._PS_FULL_6_INCH:
					this.FullSixInchCheckBox.Content=string.Format("{0} ({1}cm × {2}cm)",item.Desc,item.CmWidth,item.CmHeight);
					break;
				case _PaperScale._PS_7_INCH:
					this.SevenInchCheckBox.Content=string.Format("{0} ({1}cm × {2}cm)",item.Desc,item.CmWidth,item.CmHeight);
					break;
				case _PaperScale._PS_8_INCH:
					this.EightInchCheckBox.Content=string.Format("{0} ({1}cm × {2}cm)",item.Desc,item.CmWidth,item.CmHeight);
					break;
				case _PaperScale._PS_10_INCH:
					this.TenInchCheckBox.Content=string.Format("{0} ({1}cm × {2}cm)",item.Desc,item.CmWidth,item.CmHeight);
					break;
				default:
					break;
				}
			}
		}

		private void ModifyInchWindow_Loaded(object sender,RoutedEventArgs e)
		{
			this.SetRulyDisplay();
			// Pre-selection only runs for a single selected photo; with none or several selected,
			// the boxes stay as they were.
			if(m_printCurListView.SelectedItems.Count==1)
			{
				CropPhoto selectcropPhoto=m_printCurListView.SelectedItems[0] as CropPhoto;
				foreach(CropPhoto cropPhoto in m_printAllListView.Datas.CropPhotosData)
				{
					// Matching is by original photo path, so each all-photos entry for the same
					// source photo checks its own size box and copies its Count into it.
					if(selectcropPhoto.OriPhotoPath.Equals(cropPhoto.OriPhotoPath))
					{
						PhotoSize selectedphotoSize=cropPhoto.m_rulySizeType;
						if(PhotoSize.Type_SixInch==selectedphotoSize)
						{
							this.SixInchCheckBox.IsChecked=true;
							this.SixInchCount.Value=cropPhoto.Count;
						}
						if(PhotoSize.Type_FullSixInch==selectedphotoSize)
						{
							this.FullSixInchCheckBox.IsChecked=true;
							this.FullSixInchCount.Value=cropPhoto.Count;
						}
						if(PhotoSize.Type_SevenInch==selectedphotoSize)
						{
							this.SevenInchCheckBox.IsChecked=true;
							this.SevenInchCount.Value=cropPhoto.Count;
						}
						if(PhotoSize.Type_EightInch==selectedphotoSize)
						{
							this.EightInchCheckBox.IsChecked=true;
							this.EightInchCount.Value=cropPhoto.Count;
						}
						if(PhotoSize.Type_TenInch==selectedphotoSize)
						{
							this.TenInchCheckBox.IsChecked=true;
							this.TenInchCount.Value=cropPhoto.Count;
						}
					}
				}
			}
		}

		/// <summary>
		/// Re-syncs all five counts whichever box was clicked: a checked size with count 0 is
		/// raised to 1, and an unchecked size is reset to 0.
		/// </summary>
		private void InchCheckBox_Click(object sender,RoutedEventArgs e)
		{
			if(SixInchCheckBox.IsChecked==true)
			{
				if(SixInchCount.Value==0)
					SixInchCount.Value=1;
			}
			else
				SixInchCount.Value=0;

			if(FullSixInchCheckBox.IsChecked==true)
			{
				if(FullSixInchCount.Value==0)
					FullSixInchCount.Value=1;
			}
			else
				FullSixInchCount.Value=0;

			if(SevenInchCheckBox.IsChecked==true)
			{
				if(SevenInchCount.Value==0)
					SevenInchCount.Value=1;
			}
			else
				SevenInchCount.Value=0;

			if(EightInchCheckBox.IsChecked==true)
			{
				if(EightInchCount.Value==0)
					EightInchCount.Value=1;
			}
			else
				EightInchCount.Value=0;

			if(TenInchCheckBox.IsChecked==true)
			{
				if(TenInchCount.Value==0)
					TenInchCount.Value=1;
			}
			else
				TenInchCount.Value=0;
		}
	}
}
