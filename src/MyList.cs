/*
 * A list box that keeps a selection at all times. It selects the first item whenever its items
 * change, plays a sound when the selection moves, and exposes wrapping one-step and clamped
 * page-step navigation for key or controller input.
 */
using System;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.Windows;

namespace EmulatorFrontend
{
	public class MyList : ListBox
	{


		/// <summary>
		/// Any change to the items, including a full refresh, resets the selection to the first
		/// item and scrolls it into view.
		/// </summary>
		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e) 
		{ 
			base.OnItemsChanged(e);

			if( this.Items.Count > 0)
			{
				this.SelectedIndex = 0;
				this.ScrollIntoView(this.Items[this.SelectedIndex]);
			}

		} 


		protected override void OnSelectionChanged(SelectionChangedEventArgs e) 
		{
			// Both sets are non-empty only when moving from one item to another, so the first
			// selection or a cleared selection makes no sound.
			if( e.AddedItems.Count != 0 && e.RemovedItems.Count != 0 )
				Config.PlaySound(1, Config.isSound);	//切换

			//执行原来的行为 
			base.OnSelectionChanged(e);

		}




		//选择列表上下滚动
		public void SelectNext(bool IsDownDirection)
		{

			// With zero or one item there is nothing to move to.
			if(this.Items.Count <= 1)	//没啥可切换的
				return;


			// Moves wrap around, for example down from the last of 5 items goes to index 0.
			if(IsDownDirection)
			{
				//判断是否到了底部
				if(this.SelectedIndex == this.Items.Count - 1)
					this.SelectedIndex = 0;
				else
					this.SelectedIndex ++;				
				
			}
			else
			{
				//判断是否到了顶部
				if(this.SelectedIndex == 0)
					this.SelectedIndex = this.Items.Count - 1;
				else
					this.SelectedIndex --;					
			}
			//移动当前光标
			this.ScrollIntoView(this.Items[this.SelectedIndex]);

		}



		//选择列表翻页
		public void SelectNextPage(bool IsPageDown)
		{

			if(this.Items.Count <= 1)	//没啥可切换的
				return;

			// Needs a selected item whose container has been generated; without one there is no
			// item height to page by, so nothing moves.
			ListBoxItem listItem = this.ItemContainerGenerator.ContainerFromItem(this.SelectedItem) as ListBoxItem;
			if(listItem == null)
				return;
			double CurrentItemHeight = listItem.ActualHeight;

			// Items per page from the list height, for example (410 - 10) / 40 gives 10; a page
			// step never wraps, and it is clamped to the first or last item.
			int ItemNum = (int)((this.ActualHeight - 10.0) / CurrentItemHeight);

	    if(IsPageDown)
	    {
		    //判断是否到了底部
			if(this.SelectedIndex + ItemNum >= this.Items.Count)    //超出底部
				this.SelectedIndex = this.Items.Count - 1;
			else
				this.SelectedIndex += ItemNum;				
				
	    }
	    else
	    {
		    //判断是否到了顶部
			if(this.SelectedIndex - ItemNum < 0)	//超出顶部
				this.SelectedIndex = 0;
			else
				this.SelectedIndex -= ItemNum;					
	    }	
			
		    //移动当前光标
		    this.ScrollIntoView(this.Items[this.SelectedIndex]);

		}


	}

}
