/*
 * Lets the user tick subjects from a given list and then confirm or cancel. The constructor keeps
 * the list and creates an empty SubjectsCollection, and the Loaded handler then copies each entry
 * into that observable collection, which bindings can watch. Each button records in
 * IsOKButtonProperty which one closed the window before the hide animation starts. Because the
 * collection holds the same SubscribeSubjects objects as the list, ticks made in the window show
 * up on the caller's list entries.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Collections.ObjectModel;

namespace Com.Zenvalor.Phoebe
{
    public partial class SubscribePaipaiSubjectsWindow : AnimationWindow
    {
        private List<SubscribeSubjects> m_subjectList;

        public static readonly DependencyProperty SubjectsCollectionProperty =
                DependencyProperty.Register("SubjectsCollection", typeof(ObservableCollection<SubscribeSubjects>),
                typeof(SubscribePaipaiSubjectsWindow));

        public ObservableCollection<SubscribeSubjects> SubjectsCollection
        {
            get { return (ObservableCollection<SubscribeSubjects>)GetValue(SubjectsCollectionProperty); }
            set { SetValue(SubjectsCollectionProperty, value); }
        }

        public SubscribePaipaiSubjectsWindow(List<SubscribeSubjects> subjectList)
            : base()
        {
            InitializeComponent();
            m_subjectList = subjectList;
            SubjectsCollection = new ObservableCollection<SubscribeSubjects>();

        }

        private void SubjectsSubscribeWin_Loaded(object sender, RoutedEventArgs e)
        {
            // A null list passed to the constructor makes this loop throw NullReferenceException.
            foreach (SubscribeSubjects subject in m_subjectList)
            {
                SubjectsCollection.Add(subject);
            }
        }

        private void CommBtn_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before HideWindowAnimation runs, so it already records OK when
            // hiding begins.
            this.IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        private void CancleBtn_Click(object sender, RoutedEventArgs e)
        {
            this.IsOKButtonProperty = false;
            HideWindowAnimation();
        }
    }

    /// <summary>
    /// 该类是供订阅界面数据绑定使用
    /// </summary>
    public class SubscribeSubjects : DependencyObject
    {
        public String SubjectName
        {
            get { return (String)GetValue(SubjectNameProperty); }
            set { SetValue(SubjectNameProperty, value); }
        }

        public static readonly DependencyProperty SubjectNameProperty =
        DependencyProperty.Register("SubjectName", typeof(String),
        typeof(SubscribeSubjects), new PropertyMetadata(null));

        /// <summary>
        /// 专题类型
        /// </summary>
        PicType m_SubjectType;
        /// <summary>
        /// A plain property, not a dependency property, so bindings are not told when it changes.
        /// </summary>
        public PicType SubjectType
        {
            get { return m_SubjectType; }
            set { m_SubjectType = value; }
        }

        /// <summary>
        /// CheckBox 选中状态
        /// </summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so IsChecked starts out false, while SubjectName starts out
        /// null.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(SubscribeSubjects));
    }
}
