using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Bravinex.Communicator.Infrastructure.Service;

namespace Bravinex.Communicator.Infrastructure.MVVM
{
    /// <summary>
    /// Attached property TextToInlines.Text for a TextBlock: the text is shown with its emoticon
    /// symbols (":)", ":Cat:", ...) as the emoticons' pictures, and with the parts that match
    /// CurrentFilter (the search the user typed, ignoring case) in bold.
    /// </summary>
    public static class TextToInlines
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached(
            "Text", typeof(string), typeof(TextToInlines), new PropertyMetadata(null, OnTextChanged));

        /// <summary>
        /// The search text to mark; null or empty marks nothing. It is read when a text is set, so
        /// it must be set (on the UI thread) before the texts are shown.
        /// </summary>
        public static string CurrentFilter { get; set; }

        public static string GetText(DependencyObject element)
        {
            return (string)element.GetValue(TextProperty);
        }

        public static void SetText(DependencyObject element, string value)
        {
            element.SetValue(TextProperty, value);
        }

        private static void OnTextChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (element is TextBlock textBlock)
            {
                textBlock.Inlines.Clear();
                textBlock.Inlines.AddRange(CreateInlines((string)e.NewValue ?? "", textBlock.FontSize).ToList());
            }
        }

        private static IEnumerable<Inline> CreateInlines(string text, double fontSize)
        {
            // Longer symbols first, so ":-D" is not read as ":-" followed by text.
            var symbols = EmoticonManager.Emoticons
                .SelectMany(emoticon => emoticon.Symbols.Select(symbol => new { symbol, emoticon }))
                .OrderByDescending(s => s.symbol.Length)
                .ToList();

            int textStart = 0;
            int position = 0;
            while (position < text.Length)
            {
                var found = symbols.FirstOrDefault(s => string.CompareOrdinal(text, position, s.symbol, 0, s.symbol.Length) == 0);
                if (found == null)
                {
                    position++;
                    continue;
                }

                foreach (var inline in CreateTextInlines(text.Substring(textStart, position - textStart)))
                {
                    yield return inline;
                }

                yield return new InlineUIContainer(new Image
                {
                    Source = found.emoticon.Image,
                    Height = fontSize * 1.5,
                    ToolTip = found.symbol
                })
                {
                    BaselineAlignment = BaselineAlignment.Center
                };

                position += found.symbol.Length;
                textStart = position;
            }

            foreach (var inline in CreateTextInlines(text.Substring(textStart)))
            {
                yield return inline;
            }
        }

        private static IEnumerable<Inline> CreateTextInlines(string text)
        {
            var filter = CurrentFilter;
            int start = 0;
            if (!string.IsNullOrEmpty(filter))
            {
                int found;
                while ((found = text.IndexOf(filter, start, StringComparison.CurrentCultureIgnoreCase)) >= 0)
                {
                    if (found > start)
                    {
                        yield return new Run(text.Substring(start, found - start));
                    }

                    yield return new Run(text.Substring(found, filter.Length)) { FontWeight = FontWeights.Bold };
                    start = found + filter.Length;
                }
            }

            if (start < text.Length)
            {
                yield return new Run(text.Substring(start));
            }
        }
    }
}
