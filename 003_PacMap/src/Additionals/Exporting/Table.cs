using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PacMap.General;

namespace PacMap.Additionals.Exporting
{
    /// <summary>
    /// Класс таблицы
    /// </summary>
    public class Table
    {
        /// <summary>
        /// Тип горизонтальной линии таблицы
        /// </summary>
        protected enum LineTypeEnum
        {
            Up,
            Middle,
            Down
        }

        #region Members

        /// <summary>
        /// Основной цвет текста таблицы
        /// </summary>
        protected ConsoleColor foreColor = ConsoleColor.Gray;

        /// <summary>
        /// Цвет индексов таблицы
        /// </summary>
        protected ConsoleColor backColor;

        /// <summary>
        /// Цвет линий
        /// </summary>
        protected ConsoleColor lineColor = ConsoleColor.DarkGray;

        /// <summary>
        /// Цвет заголовков
        /// </summary>
        protected ConsoleColor titleColor = ConsoleColor.Yellow;

        /// <summary>
        /// Заголовки колонок
        /// </summary>
        protected IList<string> titles;

        /// <summary>
        /// Данные колонок
        /// </summary>
        protected IList<object> data;

        /// <summary>
        /// Коэффициенты ширины столбцов
        /// </summary>
        protected IList<double> columnRatios;

        /// <summary>
        /// Столбцы с жестко заданной шириной
        /// </summary>
        protected IList<bool> columnFixed;

        /// <summary>
        /// Позиции вертикальных линий
        /// </summary>
        protected IList<int> linesPos;

        /// <summary>
        /// Начальные позиции колонок
        /// </summary>
        protected IList<int> startPos;

        /// <summary>
        /// Количество колонок
        /// </summary>
        protected int columns;

        /// <summary>
        /// Количество рядов
        /// </summary>
        protected int rows;

        /// <summary>
        /// Максимальная ширина строки
        /// </summary>
        protected int maxWidth;

        #endregion

        #region .ctor

        /// <summary>
        /// Создает новый экземпляр класса Table
        /// </summary>
        public Table()
        {
            titles = new List<string>();
            columnRatios = new List<double>();
            columnFixed = new List<bool>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Возвращает количество колонок
        /// </summary>
        public int Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// Возвращает количество рядов
        /// </summary>
        public int Rows
        {
            get { return rows; }
        }

        /// <summary>
        /// Устанавливает или возвращает максимальную ширину таблицы
        /// </summary>
        public int MaxWidth
        {
            set { maxWidth = value; }
            get { return maxWidth; }
        }

        #endregion

        #region Support

        /// <summary>
        /// Пересчитывает соотношения ширины колонок, заменяя имеющиеся значения новыми равномерными
        /// </summary>
        private void RecountNewRatios()
        {
            columnRatios = new List<double>();
            // Each call discards every existing ratio, including ones fixed through
            // ChangeColumnWidth, and gives each column 1/N. With four columns every ratio becomes
            // 0.25.
            double newRatio = 1 / (double)data.Count;
            for (int i = 1; i <= data.Count; i++)
                columnRatios.Add(newRatio);
        }

        /// <summary>
        /// Пересчитывает соотношения ширины колонок, сумма значений, присвоенных жестко, не меняется
        /// </summary>
        private void RecountVariableRatios()
        {
            double fixedSum = 0.0;
            int fixedCount = 0;
            for (int i = 1; i <= columnFixed.Count; i++)
                if (columnFixed[i - 1])
                    fixedSum += columnRatios[i - 1];
                else
                    fixedCount++;
            // Unfixed columns share what the fixed ones leave. With fixed ratios 0.3 and 0.2 and
            // two free columns, each free column gets (1 - 0.5) / 2 = 0.25. When every column is
            // fixed, fixedCount is 0 and the division gives an infinite or NaN ratio rather than
            // an exception.
            double newRatio = (1 - fixedSum) / fixedCount;
            for (int i = 1; i <= columnFixed.Count; i++)
                if (!columnFixed[i - 1])
                    columnRatios[i - 1] = newRatio;
        }

        /// <summary>
        /// Формирует строку пробелов указанной длины
        /// </summary>
        /// <param name="length">Длина формируемой строки</param>
        /// <returns>Строка пробелов</returns>
        protected string PrepareBlankString(int length)
        {
            string value = "";
            for (int i = 1; i <= length; i++)
                value += " ";
            return value;
        }

        /// <summary>
        /// Вычисляет длину таблицы в символах
        /// </summary>
        private void GetMaxWidth()
        {
            int sum = 0;
            linesPos = new List<int>();
            startPos = new List<int>();
            for (int i = 1; i <= data.Count; i++)
            {
                // Only entries that are string lists take part, so a non-list entry adds no width
                // and no line position.
                IList<string> list = data[i - 1] as IList<string>;
                if (list != null)
                {
                    // A column with zero rows is as wide as its title.
                    int max = list.Select(item => item.Length).DefaultIfEmpty(0).Max();
                    if (titles[i - 1].Length > max)
                        max = titles[i - 1].Length;
                    // Four extra characters make room for the separator and one space of padding
                    // on each side. With a longest value of 7 the column takes 11 characters, and
                    // its line sits at the running sum.
                    max += 4;
                    sum += max;
                    linesPos.Add(sum);
                    startPos.Add(sum + 1);
                }
            }
            maxWidth = sum;
        }

        /// <summary>
        /// Выполняет подготовку к автоматическому распределению ширины колонок (метод вызывается непосредственно перед печатью)
        /// </summary>
        protected void PrintInit(bool isPrinting)
        {
            // Printed output always recomputes the natural width from the content. Console output
            // measures only when no width has been set, so a MaxWidth assigned earlier is kept.
            if ((maxWidth == 0) || (isPrinting))
                GetMaxWidth();
            RecountVariableRatios();
            // On the console the line positions come from the ratios rather than the content. With
            // ratios 0.5, 0.5 and a width of 80, the lines sit at 39 and 79 and the columns start
            // at 40 and 80.
            if (!isPrinting)
            {
                linesPos = new List<int>();
                startPos = new List<int>();
                double sum = 0;
                foreach (double value in columnRatios)
                {
                    sum += value;
                    // The running sum is truncated to a column index, so rounding can shift a line
                    // by one character. The last line lands on maxWidth - 1 when the ratios add up
                    // to 1.
                    int ratioPosition = (int)(sum * maxWidth);
                    linesPos.Add(ratioPosition - 1);
                    startPos.Add(ratioPosition);
                }
            }
        }

        /// <summary>
        /// Печатает одну строку границ таблицы
        /// </summary>
        /// <param name="writer">Выходной поток для вывода таблицы</param>
        /// <param name="def">Символ обычной горизонтальной линии</param>
        /// <param name="leftedge">Символ левого края таблицы</param>
        /// <param name="middleedge">Символ пересечения горизонтальной и вертикальных линий</param>
        /// <param name="rightedge">Символ правого края таблицы</param>
        private void PrintJustLine(TextWriter writer, string def, string leftedge, string middleedge, string rightedge)
        {
            // On the console, borders start at column 0 in the line colour; a file is left alone.
            if (writer == Console.Out)
            {
                Console.ForegroundColor = lineColor;
                Console.CursorLeft = 0;
            }
            for (int i = 0; i <= maxWidth - 1; i++)
            {
                if (i == 0)
                    writer.Write(leftedge);
                else
                    if (i == maxWidth - 1)
                        writer.Write(rightedge);
                    else
                        if (linesPos.Any(num => i == num))
                            writer.Write(middleedge);
                        else
                            writer.Write(def);
            }
            writer.WriteLine();
        }

        /// <summary>
        /// Печатает одну строку границ таблицы
        /// </summary>
        /// <param name="writer">Выходной поток для вывода таблицы</param>
        /// <param name="type">Форма обозначения конца/начала таблицы</param>
        private void PrintJustLine(TextWriter writer, LineTypeEnum type, bool isPrinting)
        {
            switch(type)
            {
                case LineTypeEnum.Up:
                    PrintJustLine(writer, "─", "┌", "┬", "┐");
                    break;
                case LineTypeEnum.Middle:
                    PrintJustLine(writer, "─", "├", "┼", "┤");
                    break;
                case LineTypeEnum.Down:
                    PrintJustLine(writer, "─", "└", "┴", "┘");
                    break;
            }
        }

        protected void PrintJustLine(TextWriter writer, LineTypeEnum type)
        {
            PrintJustLine(writer, type, false);
        }

        /// <summary>
        /// Переход на интервал строки вывода таблицы
        /// </summary>
        /// <param name="writer">Выходной поток для вывода таблицы</param>
        protected void NewLine(TextWriter writer, bool isPrinting)
        {
            if (!isPrinting)
                Console.CursorLeft = maxWidth;
            writer.WriteLine();
        }

        /// <summary>
        /// Выводит одну строку таблицы
        /// </summary>
        /// <param name="writer">Выходной поток для вывода таблицы</param>
        /// <param name="isPrinting">Печатается ли таблица</param>
        /// <param name="defaultSeparator">Символ разделения строк таблицы</param>
        /// <param name="collection">Коллекция данных, из которой формируется строка вывода</param>
        /// <param name="isTitleHeader">Создается ли заголовок для колонок, т.е. вывод первой строчки в таблице</param>
        protected virtual void PrintOneLine(TextWriter writer, bool isPrinting, string defaultSeparator, IList<string> collection, bool isTitleHeader)
        {
            if (!isPrinting)
                Console.CursorLeft = 0;
            writer.Write(defaultSeparator);
            for (int i = 1; i < titles.Count + 1; i++)
            {                
                int maxChars = 0;
                // Columns before the last are bounded by their own vertical line. The last column
                // runs to the table edge, so the final content ends one character before maxWidth.
                if (i != titles.Count)
                {
                    if (i != 1)
                        maxChars = linesPos[i - 1] - startPos[i - 2];
                    else
                        maxChars = linesPos[i - 1] - 1;
                }
                else //последняя колонка
                {
                    if (i != 1)
                        maxChars = maxWidth - 1 - startPos[i - 2];
                    else
                        maxChars = maxWidth - 1 - 1;
                }
                // Two characters are kept for the single spaces that wrap each cell value.
                maxChars -= 2;
                if (maxChars < 0)
                    maxChars = 0; //возможно (по-другому может падать)
                string readyString = collection[i - 1];
                // Lengths go through ConsoleGraphics so that color markup inside the text is not
                // counted as visible characters.
                if (ConsoleGraphics.GetLength(readyString) > maxChars)
                {
                    readyString = ConsoleGraphics.ColoredSubstring(readyString, 0, maxChars);
                    // A value that still has at least four visible characters loses its last
                    // three, and a dots suffix with a color code is added. The cell then keeps
                    // exactly maxChars visible characters.
                    if (ConsoleGraphics.GetLength(readyString) >= 4)
                    {
                        readyString = ConsoleGraphics.ColoredSubstring(readyString, 0, ConsoleGraphics.GetLength(readyString) - 3);
                        readyString += "$08...";
                    }
                    else if (ConsoleGraphics.GetLength(readyString) >= 2)
                    {
                        // For narrow cells, one character is followed by dots up to the full
                        // width. This uses a plain Substring, so a value that starts with color
                        // markup would keep only part of the code.
                        readyString = readyString.Substring(0, 1);
                        for (int j = 1; j <= maxChars - 1; j++)
                            readyString += ".";
                    }
                }
                else if (ConsoleGraphics.GetLength(readyString) < maxChars)
                    readyString += PrepareBlankString(maxChars - ConsoleGraphics.GetLength(readyString));
                if (!isPrinting)
                {
                    // Each cell moves the cursor to its computed start, so the console layout
                    // follows linesPos and startPos and not the number of characters written.
                    if (i != 1)
                        Console.CursorLeft = startPos[i - 2];
                    else
                        Console.CursorLeft = 1;
                    Console.CursorLeft = Console.CursorLeft;
                    if (isTitleHeader)
                        Console.ForegroundColor = titleColor;
                    else
                        Console.ForegroundColor = foreColor;
                }
                string reading = String.Format(" {0} ", readyString);
                if (!isPrinting)
                    ConsoleGraphics.ColoredWrite(reading);
                else
                    writer.Write(ConsoleGraphics.CleanColors(reading));
                if (!isPrinting)
                {
                    // The separator is drawn at the line position of this column, in the line
                    // color.
                    Console.CursorLeft = linesPos[i - 1];
                    Console.ForegroundColor = lineColor;
                }
                writer.Write(defaultSeparator);
            }
        }

        /// <summary>
        /// Выводит одну строку таблицы (неформатированные)
        /// </summary>
        /// <param name="writer">Выходной поток для вывода таблицы</param>
        /// <param name="defaultSeparator">Символ разделения строк таблицы</param>
        /// <param name="collection">Коллекция данных, из которой формируется строка вывода</param>
        protected virtual void PrintOneLine(TextWriter writer, string defaultSeparator, IList<string> collection)
        {
            // Only the first `columns` entries are written, joined by the separator, with none
            // after the last value.
            for (int i = 1; i <= columns - 1; i++)
                writer.Write("{0}{1}", ConsoleGraphics.CleanColors(collection[i - 1]), defaultSeparator);
            writer.Write("{0}", ConsoleGraphics.CleanColors(collection[columns - 1]));
        }

        /// <summary>
        /// Производит основную печать таблицы по строкам
        /// </summary>
        /// <param name="writer">Выходной поток для вывода таблицы</param>
        /// <param name="isPrinting">Печатается ли таблица</param>
        protected virtual void Print(TextWriter writer, bool isPrinting)
        {
            PrintInit(isPrinting);
            PrintJustLine(writer, LineTypeEnum.Up);
            PrintOneLine(writer, isPrinting, "│", titles, true);
            NewLine(writer, isPrinting);
            PrintJustLine(writer, LineTypeEnum.Middle);
            // Rows are built by taking element i from every column, so each column must hold at
            // least `rows` entries.
            for (int i = 1; i <= rows; i++)
            {
                IList<string> collection = new List<string>();
                foreach (Object dat in data)
                {
                    IList<string> list = dat as IList<string>;
                    if (list != null) collection.Add(list[i - 1]);
                }
                PrintOneLine(writer, isPrinting, "│", collection, false);
                NewLine(writer, isPrinting);
            }
            PrintJustLine(writer, LineTypeEnum.Down);
        }

        #endregion

        #region Interface

        /// <summary>
        /// Добавляет новый столбец (колонку) к таблице
        /// </summary>
        /// <param name="name">Имя добавляемой колонки</param>
        /// <param name="data">Коллекция, содержащая значения ячеек добавляемой колонки</param>
        public void AddColumn(string name, IList<string> data)
        {
            if (this.data == null)
            {
                this.data = new List<object>();
                this.columns++;
                // The first column fixes the row count. A later column of a different length is
                // dropped without any notice, and gets no width flag.
                this.rows = data.Count;
                titles.Add(name);
                this.data.Add(data);
            }
            else
            {
                if (data.Count == rows)
                {
                    this.columns++;
                    titles.Add(name);
                    this.data.Add(data);
                }
                else
                    return;
            }
            // Adding a column resets all widths to equal shares and keeps none of the fixed ones.
            RecountNewRatios();
            columnFixed.Add(false);
        }

        /// <summary>
        /// Присваивает столбцу жестко заданную ширину
        /// </summary>
        /// <param name="number">Номер столбца (колонки), которому присваивается значение ширины</param>
        /// <param name="ratio">Ширина столбца (в условных обозначениях: 1 - 100%)</param>
        public void ChangeColumnWidth(int number, double ratio)
        {
            if (number >= 1)
            {
                if (number > columnRatios.Count)
                    return;
                // Column numbers here count from 1. Numbers below 1 or beyond the count are
                // ignored.
                columnRatios[number - 1] = ratio;
                columnFixed[number - 1] = true;
            }
        }

        /// <summary>
        /// Удаляет существующий столбец (колонку) из таблицы
        /// </summary>
        /// <param name="number">Номер столбца (колонки), которую требуется удалить</param>
        public void DeleteColumn(int number)
        {
            if (number >= 1)
            {
                if (number > data.Count)
                    return;
                // Titles and flags go with the column, and the widths are shared anew.
                data.RemoveAt(number - 1);
                titles.RemoveAt(number - 1);
                columnFixed.RemoveAt(number - 1);
                columns--;
                RecountNewRatios();
            }
        }

        /// <summary>
        /// Получает ширину столбца
        /// </summary>
        /// <param name="number">Номер столбца таблицы</param>
        /// <returns>Ширина запрошенного столбца (в условных обозначениях: 1 - 100%)</returns>
        public double GetColumnWidth(int number)
        {
            // An out-of-range number returns 100, not a ratio on the 0-to-1 scale.
            double result = 100;
            if ((number >= 1) && (number <= columnRatios.Count))
                result = columnRatios[number - 1];
            return result;
        }

        /// <summary>
        /// Печатает таблицу
        /// </summary>
        public void Print()
        {
            Print(Console.Out, false);
        }

        /// <summary>
        /// Выводит таблицу определенным способом
        /// </summary>
        /// <param name="format">Генерируемый формат файла</param>
        /// <param name="writer">Выходной поток для вывода таблицы</param>
        public void Print(FileFormat format, TextWriter writer)
        {
            string defaultSeparator = "";
            if (format == FileFormat.ODT)
                defaultSeparator = "\t";
            if (format == FileFormat.CSV)
                defaultSeparator = ";";
            // Tab and semicolon formats write raw values with no padding, trimming or borders.
            if ((format == FileFormat.ODT) || (format == FileFormat.CSV))
            {
                PrintOneLine(writer, defaultSeparator, titles);
                NewLine(writer, true);
                for (int i = 1; i <= rows; i++)
                {
                    IList<string> collection = new List<string>();
                    foreach (Object dat in data)
                    {
                        IList<string> list = dat as IList<string>;
                        if (list != null) collection.Add(list[i - 1]);
                    }
                    PrintOneLine(writer, defaultSeparator, collection);
                    NewLine(writer, true);
                }
            }
            // The bordered plain-text format takes its widths from the content and not from the
            // ratios.
            if (format == FileFormat.TXT)
                Print(writer, true);
        }

        #endregion
    }
}
