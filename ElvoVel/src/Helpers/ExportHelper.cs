/*
 * Writes the rows of a WinForms ListView to a new one-sheet Excel workbook through the Open XML
 * SDK. The workbook part, worksheet part and sheet entry are created and linked first. Then a
 * header row, one row per list item, a blank spacer row and a closing VIN row are appended in that
 * order. Every cell is stored as a string, so numbers in the list arrive in the sheet as text.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ElvoVel.Helpers
{
    public class ExportHelper
    {
        public static void ListViewToExcel(ListView listView, string filePath, bool includeHidden, string sheetName, string vin = "NO_VIN")
        {
            // Create a new Excel workbook
            using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook))
            {
                // Add a new worksheet
                WorkbookPart workbookPart = spreadsheetDocument.AddWorkbookPart();
                workbookPart.Workbook = new Workbook { Sheets = new Sheets() };
                WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                SheetData sheetData = new SheetData();
                worksheetPart.Worksheet = new Worksheet(sheetData);

                // Append the worksheet to the workbook
                Sheets sheets = spreadsheetDocument.WorkbookPart.Workbook.GetFirstChild<Sheets>();
                // The Id ties this sheet entry to the worksheet part created above. A SheetId of 1
                // suits the single sheet written.
                Sheet sheet = new Sheet() { Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = sheetName };
                sheets.Append(sheet);

                // Write the column headers
                Row headerRow = new Row();
                var headers = new List<string>();
                foreach (ColumnHeader column in listView.Columns)
                {
                    // A column whose width is zero or negative counts as hidden and is skipped
                    // unless includeHidden is set. The data loop applies the same test, so each
                    // cell stays under its header.
                    if (!includeHidden && column.Width <= 0)
                        continue;

                    headers.Add(column.Text);
                    Cell headerCell = new Cell();
                    headerCell.DataType = CellValues.String;
                    headerCell.CellValue = new CellValue(column.Text);
                    headerRow.AppendChild(headerCell);
                }
                sheetData.AppendChild(headerRow);

                // Write the data rows
                foreach (ListViewItem item in listView.Items)
                {
                    Row row = new Row();

                    for (int i = 0; i < listView.Columns.Count; i++)
                    {
                        if (!includeHidden && listView.Columns[i].Width <= 0)
                            continue;

                        // Subitems are read by column position, so every item needs a subitem at
                        // each exported column's index.
                        string subItem = item.SubItems[i].Text;
                        Cell cell = new Cell();
                        cell.DataType = CellValues.String;
                        cell.CellValue = new CellValue(subItem);
                        row.AppendChild(cell);
                    }
                    sheetData.AppendChild(row);
                }

                // After writing the data rows
                sheetData.AppendChild(new Row());

                Row vinRow = new Row();
                Cell cellVinLabel = new Cell();
                cellVinLabel.DataType = CellValues.String;
                // A null or empty vin prints "VIN: NONE". When the argument is omitted, the
                // default prints "VIN: NO_VIN".
                cellVinLabel.CellValue = new CellValue($"VIN: { (!string.IsNullOrEmpty(vin) ? vin : "NONE")}");
                vinRow.AppendChild(cellVinLabel);
                sheetData.AppendChild(vinRow);



                // Save the workbook
                spreadsheetDocument.Save();
                spreadsheetDocument.Close();
            }
        }
    }
}
