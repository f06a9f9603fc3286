using System;
using System.Collections;
using System.Drawing;

namespace talvira
{
	/// <summary>
	/// Holds one static pass that turns the assembler's captured form element regions into
	/// interactive fields of an EvoPdf document.
	/// </summary>
	internal class PdfFormBuilder
	{
		/// <summary>
		/// Walks assembler.AlternateBlocks in index order, reads each region's attributes and adds
		/// one form field per region to that region's page. Scale multiplies any CSS font size
		/// before it is used, and formOptions supplies the per-kind style object applied to each
		/// new field.
		/// </summary>
		internal static void CreateFormFields(EvoPdf.Document document, talvira.DocumentAssembler assembler, EvoPdf.PdfFormOptions formOptions, float scale)
		{
			// With no block list nothing is added and the document is left untouched.
			if (assembler.AlternateBlocks == null)
				return;

			// Both tables persist across the whole loop. Same-named radio inputs in different
			// regions therefore join one group, and only the first checkbox with a given name
			// keeps that exact name. Keys compare case-sensitively under Hashtable's default
			// comparer.
			Hashtable radioGroups = new Hashtable();
			Hashtable checkBoxes = new Hashtable();

			for (int blockIndex = 0; blockIndex < assembler.AlternateBlocks.Count; blockIndex++)
			{
				talvira.PageRegion region = (talvira.PageRegion)assembler.AlternateBlocks.GetByIndex(blockIndex);
				// A region with no entries in Blocks() has no page to place a field on, so it is
				// skipped.
				if (region.Blocks().Count == 0)
					continue;

				// The first Blocks() entry is the zero-based index into document.Pages. An index
				// outside the page count throws here.
				EvoPdf.PdfPage page = document.Pages[(int)region.Blocks()[0]];
				// The first Annotations() entry is the field rectangle, used unchanged as the
				// bounds of whatever field is created below.
				RectangleF bounds = (RectangleF)region.Annotations()[0];
				string tagName = region.Url().ToLower();
				region.Text();
				// innerText is used only as the initial content of a textarea.
				string innerText = FormTextHelper.ᜁ(region.Color());

				// Every value starts empty or neutral, so a missing attribute falls through to the
				// defaults below. listSize starts at 1, which selects a combo box for select
				// elements.
				string inputType = String.Empty;
				string fieldName = String.Empty;
				string fieldValue = String.Empty;
				string actionUrl = String.Empty;
				string method = String.Empty;
				bool isChecked = false;
				float fontSize = 0;
				ArrayList options = new ArrayList();
				string selectedValue = String.Empty;
				int listSize = 1;
				string buttonText = String.Empty;

				// Attribute names are matched case-insensitively. When a name repeats, the later
				// value wins, except option entries, which all accumulate.
				for (int attrIndex = 0; attrIndex < region.Options().Count; attrIndex++)
				{
					string attrName = region.Options().Keys[attrIndex].ToLower();
					string attrValue = region.Options()[attrIndex];

					// Presence alone marks the field checked; the attribute's value is ignored.
					if (attrName == "checked")
					{
						isChecked = true;
					}
					else if (attrName == "size")
					{
						// size counts only for select, and an unparsable value leaves listSize at
						// 1.
						if (tagName == "select")
						{
							try
							{
								listSize = Int32.Parse(attrValue);
							}
							catch
							{
							}
						}
					}
					else if (attrName == "value")
					{
						fieldValue = attrValue;
					}
					else if (attrName == "type")
					{
						inputType = attrValue.ToLower();
					}
					else if (attrName == "text")
					{
						// Button captions come only from a text attribute on a button element.
						if (tagName == "button")
							buttonText = attrValue;
					}
					else if (attrName == "selected")
					{
						selectedValue = attrValue;
					}
					else if (attrName == "action")
					{
						actionUrl = attrValue;
					}
					else if (attrName == "name")
					{
						fieldName = attrValue;
					}
					else if (attrName == "font-size")
					{
						// A px size is converted to points as px * 72 / 96, and a pt size is taken
						// as is; both are then multiplied by scale. Any other unit is ignored,
						// leaving the height-based fallback below.
						string sizeSpec = attrValue.ToLower();
						if (sizeSpec.EndsWith("px"))
						{
							string sizeText = sizeSpec.Substring(0, sizeSpec.Length - "px".Length).Trim();
							try
							{
								// At scale 1, "16px" gives 12, which is over 2 and becomes
								// (int)(12 - 2) = 10. "2px" gives 1.5 and stays, while "0px" gives
								// 0 and is raised to 1. A parse failure keeps the previous
								// fontSize.
								fontSize = Single.Parse(sizeText) * 72f / 96f * scale;
								if (fontSize > 2)
									fontSize = (int)(fontSize - 2);
								if (fontSize <= 0)
									fontSize = 1;
							}
							catch
							{
							}
						}
						else if (sizeSpec.EndsWith("pt"))
						{
							string sizeText = sizeSpec.Substring(0, sizeSpec.Length - "pt".Length).Trim();
							try
							{
								fontSize = Single.Parse(sizeText) * scale;
								if (fontSize > 2)
									fontSize = (int)(fontSize - 2);
								if (fontSize <= 0)
									fontSize = 1;
							}
							catch
							{
							}
						}
					}
					else if (attrName == "method")
					{
						method = attrValue.ToLower();
					}
					else if (attrName.StartsWith("option"))
					{
						// Any name beginning with option adds its value to the choice list, in the
						// order met.
						options.Add(attrValue);
					}
				}

				// Without a usable size, the font size is derived from the field height. At height
				// 20, a submit input gets 12 and any other field gets 14. A submit input of height
				// 8 or less, or another field of height 6 or less, uses the height itself.
				if (fontSize <= 0)
				{
					if (tagName == "input" &&
						inputType == "submit")
					{
						if (bounds.Height > 8)
							fontSize = bounds.Height - 8;
						else
							fontSize = bounds.Height;
					}
					else
					{
						if (bounds.Height > 6)
							fontSize = bounds.Height - 6;
						else
							fontSize = bounds.Height;
					}
				}

				if (tagName == "input")
				{
					// All six single-line types become the same kind of text box, prefilled with
					// the value attribute.
					if (inputType == "text" ||
						inputType == "email" ||
						inputType == "number" ||
						inputType == "search" ||
						inputType == "tel" ||
						inputType == "url")
					{
						EvoPdf.PdfFont textBoxFont;
						// When the style's ᜁ check passes, its font is used; otherwise a standard
						// Helvetica font is added. The size computed above overrides either.
						if (formOptions.TextBoxStyle.ᜁ())
							textBoxFont = formOptions.TextBoxStyle.ᜀ(document);
						else
							textBoxFont = document.AddFont(EvoPdf.StdFontBaseFamily.Helvetica);

						textBoxFont.Size = fontSize;
						EvoPdf.PdfFormTextBox textBox = document.Form.AddTextBox(page, bounds, String.Empty, textBoxFont);
						if (formOptions.TextBoxStyle.ᜀ())
							formOptions.TextBoxStyle.ᜀ(textBox.Style);
						formOptions.TextBoxStyle.ᜀ(textBox);

						// Unnamed fields get a prefix, the block index and a new Guid joined
						// without separators. Block 3, for example, gives "textbox_3" followed by
						// the Guid text, so generated names never collide.
						if (fieldName.Length > 0)
							textBox.Name = fieldName;
						else
							textBox.Name = "textbox_" + blockIndex.ToString() + Guid.NewGuid().ToString();

						textBox.Text = fieldValue;
					}
					else if (inputType == "password")
					{
						// Built like the single-line box, but with the password style and with
						// IsPassword set on the result.
						EvoPdf.PdfFont passwordFont;
						if (formOptions.PasswordTextBoxStyle.ᜁ())
							passwordFont = formOptions.PasswordTextBoxStyle.ᜀ(document);
						else
							passwordFont = document.AddFont(EvoPdf.StdFontBaseFamily.Helvetica);

						passwordFont.Size = fontSize;
						EvoPdf.PdfFormTextBox passwordBox = document.Form.AddTextBox(page, bounds, String.Empty, passwordFont);
						if (formOptions.PasswordTextBoxStyle.ᜀ())
							formOptions.PasswordTextBoxStyle.ᜀ(passwordBox.Style);
						formOptions.PasswordTextBoxStyle.ᜀ(passwordBox);

						if (fieldName.Length > 0)
							passwordBox.Name = fieldName;
						else
							passwordBox.Name = "password_" + blockIndex.ToString() + Guid.NewGuid().ToString();

						passwordBox.IsPassword = true;
					}
					else if (inputType == "checkbox")
					{
						EvoPdf.PdfFormCheckBox checkBox = document.Form.AddCheckBox(page, bounds);
						if (formOptions.CheckBoxStyle.ᜀ())
							formOptions.CheckBoxStyle.ᜀ(checkBox.Style);
						formOptions.CheckBoxStyle.ᜀ(checkBox);

						// The first checkbox with a given name takes that name exactly and is
						// recorded. A repeated name gets the name, an underscore, the index and a
						// Guid, so a second "agree" in block 5 becomes "agree_5" followed by the
						// Guid text.
						if (fieldName.Length > 0 && !checkBoxes.Contains(fieldName))
						{
							checkBox.Name = fieldName;
							checkBoxes.Add(fieldName, checkBox);
						}
						else
						{
							string namePrefix;
							if (fieldName.Length > 0)
								namePrefix = fieldName + "_";
							else
								namePrefix = "checkbox_";
							checkBox.Name = namePrefix + blockIndex.ToString() + Guid.NewGuid().ToString();
						}

						checkBox.Checked = isChecked;
					}
					else if (inputType == "radio")
					{
						EvoPdf.PdfFormRadioButtonsGroup radioGroup;
						// Unnamed radios are never stored in radioGroups, so each one gets a group
						// of its own. Named radios reuse the group created on the page of the
						// first radio with that name.
						if (radioGroups.Contains(fieldName))
						{
							radioGroup = (EvoPdf.PdfFormRadioButtonsGroup)radioGroups[fieldName];
						}
						else
						{
							radioGroup = document.Form.AddRadioButtonsGroup(page);
							if (formOptions.RadioButtonsGroupStyle.ᜀ())
								formOptions.RadioButtonsGroupStyle.ᜀ(radioGroup.Style);
							formOptions.RadioButtonsGroupStyle.ᜀ(radioGroup);

							if (fieldName.Length > 0)
							{
								radioGroup.Name = fieldName;
								radioGroups.Add(fieldName, radioGroup);
							}
							else
							{
								radioGroup.Name = "radio_" + blockIndex.ToString() + Guid.NewGuid().ToString();
							}
						}

						// The value attribute becomes the button's export value. Each checked
						// radio calls SetCheckedRadioButton on its group in block order.
						EvoPdf.PdfFormRadioButton radioButton = radioGroup.AddRadioButton(bounds, fieldValue, page);
						if (isChecked)
							radioGroup.SetCheckedRadioButton(radioButton);
					}
					else if (inputType == "submit")
					{
						EvoPdf.PdfFont submitFont;
						// If the style's ᜁ check fails, an Arial system font at fontSize points is
						// added instead of a standard font.
						if (formOptions.SubmitButtonStyle.ᜁ())
						{
							submitFont = formOptions.SubmitButtonStyle.ᜀ(document);
						}
						else
						{
							System.Drawing.Font systemFont = new System.Drawing.Font("Arial", fontSize, GraphicsUnit.Point);
							submitFont = document.AddFont(systemFont, true);
						}

						submitFont.Size = fontSize;
						// A submit input's caption is its value attribute.
						EvoPdf.PdfFormButton submitButton = document.Form.AddButton(page, bounds, fieldValue, submitFont);
						if (formOptions.SubmitButtonStyle.ᜀ())
							formOptions.SubmitButtonStyle.ᜀ(submitButton.Style);
						formOptions.SubmitButtonStyle.ᜀ(submitButton);

						if (fieldName.Length > 0)
							submitButton.Name = fieldName;
						else
							submitButton.Name = "submit_" + blockIndex.ToString() + Guid.NewGuid().ToString();

						// Without an action attribute the button gets no submit action.
						// ExportFormat is always set, and GetMethod only when method was get in
						// any letter case, since the value was lowered.
						if (actionUrl.Length > 0)
						{
							EvoPdf.PdfSubmitFormAction submitAction = new EvoPdf.PdfSubmitFormAction(actionUrl);
							submitAction.Flags |= EvoPdf.PdfFormSubmitFlags.ExportFormat;
							if (method == "get")
								submitAction.Flags |= EvoPdf.PdfFormSubmitFlags.GetMethod;
							submitButton.Action = submitAction;
						}
					}
				}
				else if (tagName == "textarea")
				{
					EvoPdf.PdfFont multilineFont;
					// Textareas follow the same font and style steps with the multi-line style.
					if (formOptions.MultilineTextBoxStyle.ᜁ())
						multilineFont = formOptions.MultilineTextBoxStyle.ᜀ(document);
					else
						multilineFont = document.AddFont(EvoPdf.StdFontBaseFamily.Helvetica);

					multilineFont.Size = fontSize;
					EvoPdf.PdfFormTextBox multilineBox = document.Form.AddTextBox(page, bounds, String.Empty, multilineFont);
					if (formOptions.MultilineTextBoxStyle.ᜀ())
						formOptions.MultilineTextBoxStyle.ᜀ(multilineBox.Style);
					formOptions.MultilineTextBoxStyle.ᜀ(multilineBox);

					if (fieldName.Length > 0)
						multilineBox.Name = fieldName;
					else
						multilineBox.Name = "textarea_" + blockIndex.ToString() + Guid.NewGuid().ToString();

					// Content comes from innerText rather than the value attribute, and the box is
					// switched to multi-line.
					multilineBox.Text = innerText;
					multilineBox.IsMultiLine = true;
				}
				else if (tagName == "select")
				{
					// Options are copied to an array in the order collected; with none, the choice
					// list is empty.
					string[] optionValues = new string[options.Count];
					options.CopyTo(optionValues);

					// A size above 1 yields a list box; otherwise a combo box is built.
					if (listSize > 1)
					{
						EvoPdf.PdfFont listBoxFont;
						if (formOptions.ListBoxStyle.ᜁ())
							listBoxFont = formOptions.ListBoxStyle.ᜀ(document);
						else
							listBoxFont = document.AddFont(EvoPdf.StdFontBaseFamily.Helvetica);

						listBoxFont.Size = fontSize;
						EvoPdf.PdfFormListBox listBox = document.Form.AddListBox(page, bounds, optionValues, listBoxFont);
						if (formOptions.ListBoxStyle.ᜀ())
							formOptions.ListBoxStyle.ᜀ(listBox.Style);
						formOptions.ListBoxStyle.ᜀ(listBox);

						if (fieldName.Length > 0)
							listBox.Name = fieldName;
						else
							listBox.Name = "listbox_" + blockIndex.ToString() + Guid.NewGuid().ToString();

						// Selection is applied only when a selected attribute gave a non-empty
						// value.
						if (selectedValue.Length > 0)
							listBox.Value = selectedValue;
					}
					else
					{
						EvoPdf.PdfFont comboBoxFont;
						if (formOptions.ComboBoxStyle.ᜁ())
							comboBoxFont = formOptions.ComboBoxStyle.ᜀ(document);
						else
							comboBoxFont = document.AddFont(EvoPdf.StdFontBaseFamily.Helvetica);

						comboBoxFont.Size = fontSize;
						EvoPdf.PdfFormComboBox comboBox = document.Form.AddComboBox(page, bounds, optionValues, comboBoxFont);
						if (formOptions.ComboBoxStyle.ᜀ())
							formOptions.ComboBoxStyle.ᜀ(comboBox.Style);
						formOptions.ComboBoxStyle.ᜀ(comboBox);

						if (fieldName.Length > 0)
							comboBox.Name = fieldName;
						else
							comboBox.Name = "combobox_" + blockIndex.ToString() + Guid.NewGuid().ToString();

						// Same selection rule as the list box.
						if (selectedValue.Length > 0)
							comboBox.Value = selectedValue;
					}
				}
				else if (tagName == "button")
				{
					EvoPdf.PdfFont buttonFont;
					// A button element reuses the submit button style and its Arial fallback. Its
					// caption is buttonText, which stays empty unless a text attribute was
					// present.
					if (formOptions.SubmitButtonStyle.ᜁ())
					{
						buttonFont = formOptions.SubmitButtonStyle.ᜀ(document);
					}
					else
					{
						System.Drawing.Font systemFont = new System.Drawing.Font("Arial", fontSize, GraphicsUnit.Point);
						buttonFont = document.AddFont(systemFont, true);
					}

					buttonFont.Size = fontSize;
					EvoPdf.PdfFormButton button = document.Form.AddButton(page, bounds, buttonText, buttonFont);
					if (formOptions.SubmitButtonStyle.ᜀ())
						formOptions.SubmitButtonStyle.ᜀ(button.Style);
					formOptions.SubmitButtonStyle.ᜀ(button);

					if (fieldName.Length > 0)
						button.Name = fieldName;
					else
						button.Name = "button_" + blockIndex.ToString() + Guid.NewGuid().ToString();

					// Same submit action rules as the submit input above.
					if (actionUrl.Length > 0)
					{
						EvoPdf.PdfSubmitFormAction buttonAction = new EvoPdf.PdfSubmitFormAction(actionUrl);
						buttonAction.Flags |= EvoPdf.PdfFormSubmitFlags.ExportFormat;
						if (method == "get")
							buttonAction.Flags |= EvoPdf.PdfFormSubmitFlags.GetMethod;
						button.Action = buttonAction;
					}
				}
			}
		}
	}
}
