/*
 * A popup lists filter items from ItemsSource and records whether it was closed with Apply or
 * Remove. Setting ItemsSource chooses a regex or check-list row template from the current
 * FilterProvider and hands the items to the inner list. Apply pushes each row's checkbox value
 * back to its bound item before closing. Opening the popup clears both flags, so callers read them
 * after it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MileBex.Modules.Telegrams.TelegramLog.Filters;

namespace MileBex.Modules.Telegrams.Controls
{
    /// <summary>
    /// Interaction logic for PopupFilter.xaml
    /// </summary>
    public partial class PopupFilter 
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(PopupFilter),
                new PropertyMetadata(new PropertyChangedCallback(OnItemsSourceChanged)));

        /// <summary>
        /// True only when the popup was last closed with the button named btnApply.
        /// </summary>
        public bool IsApply
        {
            get;
            set;
        }

        public bool IsRemove
        {
            get;
            set;
        }

        public IFilterProvider FilterProvider {  get; set; }

        public PopupFilter()
        {
            InitializeComponent();

            Opened += new EventHandler(PopupFilter_Opened);
        }

        /// <summary>
        /// Clears the previous outcome so closing the popup some other way leaves both flags false.
        /// </summary>
        void PopupFilter_Opened(object sender, EventArgs e)
        {
            this.IsApply = false;
            this.IsRemove = false;
        }

        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        static void OnItemsSourceChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PopupFilter).OnItemsSourceChanged(e);
        }

        private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // The template is chosen when ItemsSource changes, so FilterProvider must be set
            // first. A null or non-regex provider gets the check-list template.
            this.lst.ItemTemplate = (DataTemplate)this.Resources[FilterProvider is RegExFilter ? "RegExTemplate" : "CheckListTemplate"];
            this.lst.ItemsSource = (IEnumerable)e.NewValue;
        }

        private void ApplyChoiceFilter_Click(object sender, RoutedEventArgs e)
        {
            // The sender's name decides the outcome. Any other button closes the popup with both
            // flags false.
            this.IsApply = ((Button)sender).Name == "btnApply";
            this.IsRemove = ((Button)sender).Name == "btnRemove";

            if(this.IsApply) UpdateBindingSources();

            this.IsOpen = false;            
        }

        private void UpdateBindingSources()
        {
            // Each item needs a generated container for its row's checkbox to be found.
            foreach (var item in ItemsSource)
            {
                var listBoxItem =
                    (ListBoxItem)(this.lst.ItemContainerGenerator.ContainerFromItem(item));

                var contentPresenter =
                    FindVisualChild<ContentPresenter>(listBoxItem);

                var myDataTemplate =
                    this.lst.ItemTemplate;

                // The checkbox is looked up by name inside this row's instance of the template.
                var checkBox =
                   (CheckBox)myDataTemplate.FindName("chkFilter", contentPresenter);

                BindingExpression be =
                   checkBox.GetBindingExpression(CheckBox.IsCheckedProperty);

                // Writes the checkbox's current IsChecked value to its bound source.
                be.UpdateSource();

            }
        }

        /// <summary>
        /// Depth-first search that returns the first descendant of the requested type, or null if
        /// there is none.
        /// </summary>
        childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(obj);

            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child is childItem)
                    return (childItem)child;

                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);

                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }
    }
}
