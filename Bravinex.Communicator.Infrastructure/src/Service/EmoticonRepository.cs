/*
 * Defines the application's fixed emoticon set as one static list, built once on first access.
 * Building it constructs every Emoticon, which loads all of their images at that moment.
 */
using System.Collections.Generic;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class EmoticonRepository
    {
        /// <summary>
        /// One list shared by every caller; GetAll hands out this same instance.
        /// </summary>
        private static List<Emoticon> emoticons;


        static EmoticonRepository()
        {
            // The order here is the order in which EmoticonManager lists the emoticons. Each name
            // is used verbatim as the image file name, so renaming an entry means renaming its
            // PNG. Entries without symbols answer to ":Name:" with the name's own casing. For
            // entries with symbols, the first symbol is the one GetText returns, for example ":d"
            // for BigGrin.
            emoticons = new List<Emoticon>()
            {
                new Emoticon("Angry"),
                new Emoticon("Balloon"),
                new Emoticon("BigGrin", ":d", ":-D"),
                new Emoticon("Bomb"),
                new Emoticon("BrokenHeart"),
                new Emoticon("Cake"),
                new Emoticon("Cat"),
                new Emoticon("Clock"),
                new Emoticon("Clown"),
                new Emoticon("Cold"),
                new Emoticon("Confused", ":s", ":-S"),
                new Emoticon("Cool"),
                new Emoticon("Crying", ":'("),
                new Emoticon("Crying2", ":*("),
                new Emoticon("Dead"),
                new Emoticon("Devil"),
                new Emoticon("Dizzy"),
                new Emoticon("Dog"),
                new Emoticon("DontTellAnyone"),
                new Emoticon("Drinks"),
                new Emoticon("Drooling"),
                new Emoticon("Embarrassed", ":$", ":-$"),
                new Emoticon("Flower"),
                new Emoticon("Ghost"),
                new Emoticon("Gift"),
                new Emoticon("Girl"),
                new Emoticon("Goodbye"),
                new Emoticon("Heart"),
                new Emoticon("Hug"),
                new Emoticon("Kiss"),
                new Emoticon("Laughing"),
                new Emoticon("Ligthbulb"),
                new Emoticon("Loser"),
                new Emoticon("Love"),
                new Emoticon("Mail"),
                new Emoticon("Music"),
                new Emoticon("Nerd"),
                new Emoticon("Night"),
                new Emoticon("Ninja"),
                new Emoticon("NotTalking"),
                new Emoticon("onthePhone"),
                new Emoticon("Party"),
                new Emoticon("Pig"),
                new Emoticon("Poo"),
                new Emoticon("Rainbow"),
                new Emoticon("Rainning"),
                new Emoticon("Sacred"),
                new Emoticon("Sad", ":(", ":-("),
                new Emoticon("Scared"),
                new Emoticon("Sick"),
                new Emoticon("Sick2"),
                new Emoticon("Silly"),
                new Emoticon("Sleeping"),
                new Emoticon("Sleeping2"),
                new Emoticon("Sleepy"),
                new Emoticon("Sleepy2"),
                new Emoticon("smile", ":)", ":-)"),
                new Emoticon("Smoking"),
                new Emoticon("Smug"),
                new Emoticon("Stars"),
                new Emoticon("StraightFace", ":l", ":-l"),
                new Emoticon("Sun"),
                new Emoticon("surprised",":o", ":-O"),
                new Emoticon("Sweating"),
                new Emoticon("Thinking"),
                new Emoticon("Tongue", ":p", ":-p"),
                new Emoticon("Vomit"),
                new Emoticon("Wave"),
                new Emoticon("Whew"),
                new Emoticon("Win"),
                new Emoticon("Winking", ";)", ";-)"),
                new Emoticon("Yawn"),
                new Emoticon("Yawn2"),
                new Emoticon("Zombie")
            };
        }

        /// <summary>
        /// Returns the shared list itself rather than a copy, so any change a caller makes is seen
        /// everywhere.
        /// </summary>
        public static List<Emoticon> GetAll()
        {
            return emoticons;
        }
    }
}
