/*
 * Keeps one shared, observable list of emoticons for the application and turns an emoticon back
 * into its typed text. The static constructor copies the fixed set from EmoticonRepository once,
 * on first use of EmoticonManager. Each Emoticon loads its PNG image and a System.Drawing copy of
 * it when it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class EmoticonManager
    {
        public static ObservableCollection<Emoticon> Emoticons { get; set; }

        static EmoticonManager()
        {
            Emoticons = new ObservableCollection<Emoticon>(EmoticonRepository.GetAll());
        }

        /// <summary>
        /// Returns short text for emoticon (That what is shown when you write emoticon as text
        /// </summary>
        /// <param name="emoticon"></param>
        /// <returns></returns>
        public static string GetText(Emoticon emoticon)
        {
            // A null emoticon gives null instead of throwing.
            if (emoticon == null) return null;
            // The first symbol is the one shown as text: "smile" gives ":)", and "Angry", which
            // has no symbols, gives ":Angry:".
            return emoticon.Symbols.FirstOrDefault();
        }
    }

    public class Emoticon
    {
        public string Name { get; set; }
        public BitmapImage Image { get; set; }
        public Bitmap Bitmap { get; set; }
        public List<string> Symbols { get; set; }

        public Emoticon(string name, params string[] symbols)
        {
            Symbols = new List<string>();
            Name = name;
            // A null or empty symbols array falls back to the ":name:" form, so Symbols always has
            // at least one entry.
            if (symbols != null && symbols.Any())
                Symbols = symbols.ToList();
            else
                Symbols.Add($":{name}:"); //if we dont have special symbols we have standard format

            // The name is used exactly as the PNG file name, so its casing and spelling must match
            // the resource file.
            Image = LoadIcon(name);
            // Both image forms are built straight away, so building many emoticons loads every
            // image file up front.
            Bitmap = Tools.ImageTools.BitmapImage2Bitmap(Image);
        }

        public BitmapImage LoadIcon(string name)
        {
            return new BitmapImage(new Uri("pack://application:,,,/Bravinex.Communicator.Client;component/Resources/Image/Emoticons/" + name + ".png", UriKind.Absolute));
        }
    }
}
