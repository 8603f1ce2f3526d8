/*
 * Checks how PagesCollection's current-page operations change the list and how often they raise
 * CurrentPage notifications.
 */
using System;
using Wizard;
using Xunit;

namespace Parts.Tests
{
    public class PagesCollectionTests
    {
        [Fact]
        public void AddCurrentAppendsAndReplaceCurrentTakesTheCurrentPagesPlace()
        {
            var pages = new PagesCollection<string> { "A", "B", "C" };
            var currentChanges = 0;
            ((System.ComponentModel.INotifyPropertyChanged)pages).PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(pages.CurrentPage))
                {
                    currentChanges++;
                }
            };

            // ReplaceCurrent throws ArgumentException before any CurrentPage has been set.
            Assert.Throws<ArgumentException>(() => pages.ReplaceCurrent("X"));

            pages.CurrentPage = "B";
            // Setting the same page again must raise no notification, and the final count of three
            // relies on that.
            pages.CurrentPage = "B";
            pages.ReplaceCurrent("X");
            Assert.Equal(new[] { "A", "X", "C" }, pages);
            Assert.Equal("X", pages.CurrentPage);

            pages.AddCurrent("D");
            Assert.Equal(new[] { "A", "X", "C", "D" }, pages);
            Assert.Equal("D", pages.CurrentPage);
            // The three notifications come from setting B, ReplaceCurrent and AddCurrent.
            Assert.Equal(3, currentChanges);
        }
    }
}
