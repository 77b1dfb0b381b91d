/*
 * Provides a fixed set of named message-box descriptions for the IKR code, each holding a caption,
 * message text, button set and icon. The static constructor fills a shared list once with four
 * entries named Init, InstallMissing, InstallNotNeeded and CRC. Callers fetch an entry by name
 * through GetError and read its properties to show a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ClientSupportSystem.Infrastructure.IKR
{
    public class ErrorHelper
    {
        /// <summary>
        /// Shared by all callers and never changed after the static constructor runs, so lookups
        /// see the same four entries.
        /// </summary>
        static readonly List<Error> _errorList;

        /// <summary>
        /// Runs once before the first use of GetError, so the list is always filled before any
        /// lookup.
        /// </summary>
        static ErrorHelper()
        {
            _errorList = new List<Error>
            {
                new Error
                {
                    Name = "Init",
                    Caption = "Ошибка инициализации",
                    Message = "Ошибка инициализации файла IKR.xml\nПроверьте наличие и формат файла!",
                    Buttons = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Error
                },
                new Error
                {
                    Name = "InstallMissing",
                    Caption = "Предупреждение",
                    Message = "Нет возможности запустить приложение для инсталляции коннектора!\nПроверьте корректность установки инсталлятора!",
                    Buttons = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Warning
                },
                new Error
                {
                    Name = "InstallNotNeeded",
                    Caption = "Предупреждение",
                    Message = "Для выбранной конфигурации установка коннектора не предусмотрена!",
                    Buttons = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Warning
                },
                new Error
                {
                    Name = "CRC",
                    Caption = "Ошибка проверки контрольной суммы",
                    Message = "Ошибка проверки контрольной суммы файла IKR.xml\nПроверьте корректность файла!",
                    Buttons = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Error
                }
            };
        }

        public static Error GetError(string name)
        {
            // Matching ignores case, so "init" or "INIT" returns the Init entry; the first entry
            // wins if names repeat. An unknown or null name matches nothing and yields null, so
            // callers must check the result before reading its properties.
            return _errorList.FirstOrDefault(error => error.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
