// Replacement for MenuAPI (a menu library for FiveM scripts), with the members that the client
// calls. An open menu prints its title and its items, numbered from 1; the host selects an item
// of the open menu by its number.
using System.Collections.Generic;
using CitizenFX.Core;

namespace MenuAPI
{
	public class MenuItem
	{
		public string Text { get; set; }
		public string Description { get; set; }
		public bool Enabled { get; set; } = true;

		public MenuItem(string text, string description)
		{
			Text = text;
			Description = description;
		}
	}

	public class Menu
	{
		public delegate void ItemSelectEvent(Menu menu, MenuItem menuItem, int itemIndex);

		public event ItemSelectEvent OnItemSelect;

		readonly string title, subtitle;
		readonly List<MenuItem> items = new List<MenuItem>();

		public Menu(string title, string subtitle)
		{
			this.title = title;
			this.subtitle = subtitle;
		}

		public void ClearMenuItems() => items.Clear();

		public void AddMenuItem(MenuItem item) => items.Add(item);

		public void OpenMenu()
		{
			GameHost.Current.Show("menu: " + title + " - " + subtitle);
			for (int i = 0; i < items.Count; i++)
			{
				GameHost.Current.Show("  " + (i + 1) + ". " + items[i].Text + " - " + items[i].Description + (items[i].Enabled ? "" : " (disabled)"));
			}
			GameHost.Current.MenuSelect = Select;
		}

		public void CloseMenu()
		{
			GameHost.Current.MenuSelect = null;
			GameHost.Current.Show("menu closed");
		}

		/// <summary>A disabled item, or a number with no item, does nothing.</summary>
		void Select(int number)
		{
			if (number >= 1 && number <= items.Count && items[number - 1].Enabled)
			{
				OnItemSelect?.Invoke(this, items[number - 1], number - 1);
			}
		}
	}

	public static class MenuController
	{
		public enum MenuAlignmentOption
		{
			Left,
			Right,
		}

		public static Control MenuToggleKey { get; set; }
		public static MenuAlignmentOption MenuAlignment { get; set; }
		public static bool EnableMenuToggleKeyOnController { get; set; }
		public static List<Menu> Menus { get; } = new List<Menu>();

		public static void AddMenu(Menu menu) => Menus.Add(menu);
	}
}
