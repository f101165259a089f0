/*
 * Draws a table whose console form has no box borders and marks each row at both outer edges
 * instead: ▲ on the first row, ▼ on the last and │ between. Written to a writer, the table keeps
 * full box borders and "│" separators. PrintInit has to run first, because it fills the column
 * positions that every row call uses.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PacMap.Additionals.Exporting
{
    /// <summary>
    /// Класс таблицы со стрелками по бокам
    /// </summary>
    public class ArrowTable : Table
    {
        #region .ctor

        /// <summary>
        /// Создает новый экземпляр класса ArrowTable
        /// </summary>
        public ArrowTable()
        {
            titleColor = ConsoleColor.Gray;
            foreColor = ConsoleColor.DarkGray;
        }

        #endregion

        #region Interface

        /// <summary>
        /// Печатает определенную строку индексов (стрелок)
        /// </summary>
        /// <param name="index">Номер строки</param>
        private void PrintOneLine(int index)
        {
            // The mark goes at the right edge, then "\r" returns to column 0 and repeats it on the
            // left. With rows = 3 the marks are ▲, │, ▼, and a single row gets ▲ because that case
            // is tested first.
            Console.CursorLeft = maxWidth - 1;
            Console.ForegroundColor = foreColor;
            if (index == 1)
                Console.Write("▲\r▲");
            else
                if (index == rows)
                    Console.Write("▼\r▼");
                else
                    Console.Write("│\r│");
        }

        /// <summary>
        /// Печатает таблицу со стрелками по сторонам
        /// </summary>
        /// <param name="writer">Выходной поток для вывода таблицы</param>
        /// <param name="isPrinting">Является ли строка печатной</param>
        protected override void Print(TextWriter writer, bool isPrinting)
        {
            PrintInit(isPrinting);
            // On the console no separator characters are written, since cells are placed by cursor
            // moves.
            string defaultSeparator = "";
            if (isPrinting)
            {
                defaultSeparator = "│";
                PrintJustLine(writer, LineTypeEnum.Up);
            }
            PrintOneLine(writer, isPrinting, defaultSeparator, titles, true);
            NewLine(writer, isPrinting);
            if (isPrinting)
                PrintJustLine(writer, LineTypeEnum.Middle);
            // Each row takes cell i - 1 from every column, so all columns must have length rows,
            // as AddColumn enforces.
            for (int i = 1; i <= rows; i++)
            {
                IList<string> collection = new List<string>();
                foreach (Object dat in data)
                {
                    IList<string> list = dat as IList<string>;
                    if (list != null) collection.Add(list[i - 1]);
                }
                PrintOneLine(writer, isPrinting, defaultSeparator, collection, false);
                // The edge marks are drawn only on the console, because they move the cursor.
                if (!isPrinting)
                    PrintOneLine(i);
                NewLine(writer, isPrinting);
            }
            if (isPrinting)
                PrintJustLine(writer, LineTypeEnum.Down);
        }

        #endregion
    }
}
