/*
 * Manages categories and their subcategories in SQLite, using an XML category set loaded through
 * the assembly as the reference for names, descriptions and colours in each language. SeedData
 * fills an empty category table from that XML, adding each category and then its subcategories.
 * GetColorDeflaut looks up a category's colour in the same XML. ChangeDictionaryLanguage finds
 * each stored category, and then its subcategories, in the XML by their current text and rewrites
 * them in another language. The private finders and the public XmlGetLang helpers all read
 * per-language child elements through one naming scheme, so a change to that scheme touches every
 * path.
 */
using landavik.Common.Logging;
using landavik.Common.Models;
using landavik.Common.Tools;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.CategoriesRepository;
using evsaNor.Repository.Repositories.SubCategoriesRepository;
using evsaNor.Repository.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace landavik.Common.Managers.DataManagers
{
    /// <summary>
    /// Database access comes from the inherited categories repository, while subcategories are
    /// written through separate manager or repository instances created inside the methods that
    /// need them.
    /// </summary>
    public class CategoryManager : CategoriesSqlLiteRepository, ICategoryManager, ISqlDataManager<Category, CategoryEntity>
    {
        public CategoryManager() : base()
        {

        }
        #region IGenericDataManager
        public Category CreateModelFromEntity(CategoryEntity entity)
        {
            return new Category(entity);
        }

        public Category GetModelById(Guid id)
        {
            var categoryEntity = GetEntityById(id);
            if (categoryEntity == null)
            {
                return null;
            }
            return CreateModelFromEntity(categoryEntity);
        }

        /// <summary>
        /// The filter sees raw entities before conversion, and a null filter accepts all rows. The
        /// list is returned empty, not null, when nothing passes.
        /// </summary>
        public List<Category> GetModelEntities(bool activeOnly, Func<CategoryEntity, bool> CheckFilter = null)
        {
            List<Category> list = new List<Category>();
            var dbItems = GetEntities(activeOnly);
            foreach (CategoryEntity dbItem in dbItems)
            {
                bool checkFilterOk = true;
                if (CheckFilter != null)
                {
                    checkFilterOk = CheckFilter(dbItem);
                }
                if (checkFilterOk)
                {
                    var model = CreateModelFromEntity(dbItem);
                    if (model != null)
                    {
                        list.Add(model);
                    }
                }
            }
            return list;
        }

        public void SeedData(string currLang)
        {
            // Seeding runs only on an empty table, counting inactive rows as well.
            var items = GetEntities(false);
            if (items != null && items.Any()) return;

            try
            {
                var assembly = typeof(CategoryManager).GetTypeInfo().Assembly;

                var doc = new XMXmlDocument("ZestawKategorii");
                // When the XML cannot be loaded, seeding returns quietly and leaves the table
                // empty.
                if (!doc.LoadFile(assembly, "Prosty zestaw.xml"))
                    return;

                // One subcategory manager serves the whole seed and is disposed when the using
                // block ends, including when an exception leaves it.
                using (SubCategoryManager subMng = new SubCategoryManager())
                {

                    // A single Random instance gives the colours for all categories that have no
                    // Kolor value.
                    Random rnd = new Random();
                    XmlNode nsTypes = doc.SelectSingleNode("/ZestawKategorii/TypyKategorii");
                    if (nsTypes != null)
                    {
                        foreach (XmlNode nTyp in nsTypes.ChildNodes)
                        {
                            if (nTyp == null)
                                continue;

                            // The ID text is read as an int with default 0 and then cast to byte.
                            // In an unchecked context only the low 8 bits remain, so 257 becomes
                            // 1. A missing ID makes the categories of that node type 0.
                            byte type = (byte)doc.ReadNodeInt("ID", nTyp, 0);
                            // Each type node must have a Kategorie child. Otherwise
                            // SelectSingleNode returns null, and the exception ends the seed in
                            // the catch below.
                            foreach (XmlNode nKat in nTyp.SelectSingleNode("Kategorie").ChildNodes)
                            {
                                if (nKat == null)
                                    continue;

                                // Seeded rows are LocalOnly, belong to the current family
                                // database, and carry fixed System audit values.
                                var catEntity = new CategoryEntity()
                                {
                                    Type = type,
                                    Name = XmlGetLangName(doc, nKat, currLang, true),
                                    Description = XmlGetLangDescription(doc, nKat, currLang, true),

                                    Active = (byte)1,
                                    Created = new DateTime(2000, 1, 1),
                                    CreatedBy = SysUserType.System.ToString(),
                                    Updated = new DateTime(2000, 1, 1),
                                    UpdatedBy = SysUserType.System.ToString(),
                                    FamilyDb = GetCurrentFamilyDb(),
                                    ObjectState = ObjectStateEnum.LocalOnly
                                };

                                // A Kolor of 0 or a missing Kolor means no colour, so a random
                                // opaque colour is made instead. Each channel comes from
                                // rnd.Next(1, 255), so it lies between 1 and 254. A stored uint
                                // above int.MaxValue, such as one with alpha 0xFF, becomes a
                                // negative int in an unchecked cast, which is the same signed form
                                // that ToArgb returns.
                                uint colorValue = doc.ReadNodeUInt("Kolor", nKat, 0);
                                if (colorValue != 0)
                                {
                                    catEntity.CatColor = (int)colorValue;
                                }
                                else
                                    catEntity.CatColor = Color.FromArgb(rnd.Next(1, 255), rnd.Next(1, 255), rnd.Next(1, 255)).ToArgb();

                                // The parent is added before its subcategories, and they link to
                                // it through catEntity.Id, which is read after this call.
                                AddSync(catEntity);

                                XmlNode nSubs = nKat.SelectSingleNode("Podkategorie");
                                if (nSubs != null)
                                {
                                    foreach (XmlNode nSub in nSubs.ChildNodes)
                                    {
                                        var subCat = new SubCategoryEntity
                                        {
                                            CategoryId = catEntity.Id,
                                            Name = XmlGetLangName(doc, nSub, currLang, true),
                                            Description = XmlGetLangDescription(doc, nSub, currLang, true),
                                            Active = (byte)1,
                                            Created = new DateTime(2000, 1, 1),
                                            CreatedBy = SysUserType.System.ToString(),
                                            Updated = new DateTime(2000, 1, 1),
                                            UpdatedBy = SysUserType.System.ToString(),
                                            FamilyDb = GetCurrentFamilyDb(),
                                            ObjectState = ObjectStateEnum.LocalOnly
                                        };

                                        // Subcategories are written through the separate manager
                                        // but use the same fixed audit values and LocalOnly state
                                        // as their parent.
                                        subMng.AddSync(subCat);
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown. Rows added before the failure are not
                // removed here, so a later call sees a non-empty table and does not seed again.
                LogErrorManager.LogError(ex, nameof(CategoryManager), nameof(SeedData));
            }

        }
        #endregion
        #region ICategoryManager implementation

        /// <summary>
        /// Finds the default colour for a category type and name in the XML. Only the base Nazwa
        /// element is compared, after lowercasing and trimming both sides. The result is null when
        /// the file fails to load, nothing matches, or the matching Kolor is 0.
        /// </summary>
        public int? GetColorDeflaut(byte categoryType, string categoryName)
        {
            int? result = null;
            // categoryName must not be null, because ToLower is called on it directly.
            categoryName = categoryName.ToLower().Trim();

            var assembly = typeof(CategoryManager).GetTypeInfo().Assembly;

            var doc = new XMXmlDocument("ZestawKategorii");
            if (!doc.LoadFile(assembly, "Prosty zestaw.xml"))
                return result;

            XmlNode nsTypes = doc.SelectSingleNode("/ZestawKategorii/TypyKategorii");
            if (nsTypes != null)
            {
                foreach (XmlNode nTyp in nsTypes.ChildNodes)
                {
                    if (nTyp == null)
                        continue;

                    byte type = (byte)doc.ReadNodeInt("ID", nTyp, 0);
                    foreach (XmlNode nKat in nTyp.SelectSingleNode("Kategorie").ChildNodes)
                    {
                        if (nKat == null)
                            continue;

                        string nName = doc.ReadNodeText("Nazwa", nKat);
                        // The loop does not stop at a match. If several nodes match, the last one
                        // with a non-zero Kolor sets the result.
                        if (categoryType == type && categoryName == nName.ToLower().Trim())
                        {
                            uint colorValue = doc.ReadNodeUInt("Kolor", nKat, 0);
                            if (colorValue != 0)
                            {
                                result = (int)colorValue;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Goes over every stored category, including inactive ones. The name is tried as the
        /// lookup key first; if it fails, the description is tried. When a category is found, its
        /// texts are rewritten in toLang and then its subcategories are handled against that
        /// category's XML node. A category found by neither key is skipped together with all of its
        /// subcategories.
        /// </summary>
        public void ChangeDictionaryLanguage(string fromLang, string toLang)
        {
            var assembly = typeof(CategoryManager).GetTypeInfo().Assembly;

            var doc = new XMXmlDocument("ZestawKategorii");
            if (!doc.LoadFile(assembly, "Prosty zestaw.xml"))
                return;
            XmlNode nsTypes = doc.SelectSingleNode("/ZestawKategorii/TypyKategorii");
            if (nsTypes == null) return;

            var entities = GetEntities(false);
            foreach (CategoryEntity entity in entities)
            {
                bool saveChanges = false;

                // A name match allows both the name and the description to be rewritten. A match
                // by description alone rewrites only the description.
                var node = XmlFindCategory(true, doc, nsTypes, fromLang, entity.Type, entity.Name);  // zgodnie z nazwą
                if (node != null)
                {
                    var val = XmlGetLangName(doc, node, toLang, false);
                    if (!string.IsNullOrWhiteSpace(val))
                    {
                        entity.Name = val;
                        saveChanges = true;
                    }
                }
                else
                {
                    node = XmlFindCategory(false, doc, nsTypes, fromLang, entity.Type, entity.Description);  // zgodnie z opisem
                }
                if (node != null)
                {
                    var desc = XmlGetLangDescription(doc, node, toLang, false);
                    if (!string.IsNullOrWhiteSpace(desc))
                    {
                        entity.Description = desc;
                        saveChanges = true;
                    }

                    // The category is saved before its subcategories are processed, and only if a
                    // non-blank target text changed one of its fields.
                    if (saveChanges)
                    {
                        UpdateSync(entity);
                    }

                    // znajdz podkategorii

                    var subMng = new evsaNor.Repository.Repositories.SubCategoriesRepository.SubCategoriesSqlLiteRepository();
                    // A new subcategory repository is created for each matched category.
                    // OnlyActive is false, so inactive subcategories are translated as well.
                    var critSub = new GetSubCategoryCriteria()
                    {
                        CategoryId = entity.Id,
                        OnlyActive = false
                    };
                    var subEntities = subMng.GetEntities(critSub);
                    foreach (SubCategoryEntity subEntity in subEntities)
                    {
                        saveChanges = false;

                        // Subcategories are looked up only under their own category's XML node, so
                        // two categories can each have a subcategory with the same name without
                        // clashing.
                        var subNode = XmlFindSubCategory(true, doc, node, fromLang, subEntity.Name);  // zgodnie z nazwą
                        if (subNode != null)
                        {
                            var val = XmlGetLangName(doc, subNode, toLang, false);
                            if (!string.IsNullOrWhiteSpace(val))
                            {
                                subEntity.Name = val;
                                saveChanges = true;
                            }
                        }
                        else
                        {
                            subNode = XmlFindSubCategory(false, doc, node, fromLang, subEntity.Description);  // zgodnie z opisem
                        }
                        if (subNode != null)
                        {
                            var val = XmlGetLangDescription(doc, subNode, toLang, false);
                            if (!string.IsNullOrWhiteSpace(val))
                            {
                                subEntity.Description = val;
                                saveChanges = true;
                            }

                            // saveChanges is reset for each subcategory, so a change to one
                            // subcategory does not cause another to be saved.
                            if (saveChanges)
                            {
                                subMng.UpdateSync(subEntity);
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Returns the first category node, in document order, whose fromLang name (bName true) or
        /// description (bName false) equals txt. Only nodes under the type whose ID equals the
        /// given type are searched. No fallback text is used, so an empty translation in the XML
        /// never matches.
        /// </summary>
        private XmlNode XmlFindCategory(bool bName, XMXmlDocument doc, XmlNode node, string lang, byte type, string txt)
        {
            // Blank stored text is rejected at once, so empty names and descriptions are never
            // matched to XML nodes.
            if (string.IsNullOrWhiteSpace(txt)) return null;

            foreach (XmlNode nTyp in node.ChildNodes)
            {
                if (nTyp == null)
                {
                    continue;
                }

                // The ID goes through the same byte cast as in SeedData, so stored types compare
                // against the values that seeding wrote.
                var typeId = (byte)doc.ReadNodeInt("ID", nTyp, 0);
                if (typeId != type)
                    continue;

                // Like the seed loop, this needs a Kategorie child under each type node.
                foreach (XmlNode nKat in nTyp.SelectSingleNode("Kategorie").ChildNodes)
                {
                    if (nKat == null)
                    {
                        continue;
                    }

                    if (bName)
                    {
                        var name = XmlGetLangName(doc, nKat, lang, false);
                        if (name != txt)
                            continue;
                        else
                            return nKat;
                    }
                    else
                    {
                        var desc = XmlGetLangDescription(doc, nKat, lang, false);
                        if (desc == txt)
                            return nKat;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same matching as XmlFindCategory, but the search covers only the Podkategorie children
        /// of the given category node. The result is null when that element is absent.
        /// </summary>
        private XmlNode XmlFindSubCategory(bool bName, XMXmlDocument doc, XmlNode node, string lang, string txt)
        {
            if (string.IsNullOrWhiteSpace(txt)) return null;

            var nSubs = node.SelectSingleNode("Podkategorie");
            if (nSubs == null)
                return null;

            foreach (XmlNode nSub in nSubs.ChildNodes)
            {
                if (nSub == null)
                {
                    continue;
                }

                if (bName)
                {
                    var name = XmlGetLangName(doc, nSub, lang, false);
                    if (name != txt)
                        continue;
                    else
                        return nSub;
                }
                else
                {
                    var desc = XmlGetLangDescription(doc, nSub, lang, false);
                    if (desc == txt)
                        return nSub;
                }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Maps a language key to its Nazwa element: "pl" reads the plain element and the other
        /// keys add a suffix such as _EN. An unknown key gives an empty string. With bDefault true,
        /// a blank result falls back to the plain Nazwa, so seeding in "xx" takes the "pl" text.
        /// </summary>
        public string XmlGetLangName(XMXmlDocument doc, XmlNode node, string lang, bool bDefault)
        {
            string result = string.Empty;
            switch (lang)
            {
                case "pl":
                    result = doc.ReadNodeText("Nazwa", node);
                    break;
                case "en":
                    result = doc.ReadNodeText("Nazwa_EN", node);
                    break;
                case "de":
                    result = doc.ReadNodeText("Nazwa_DE", node);
                    break;
                case "es":
                    result = doc.ReadNodeText("Nazwa_ES", node);
                    break;
                case "pt":
                    result = doc.ReadNodeText("Nazwa_PT", node);
                    break;
                case "ru":
                    result = doc.ReadNodeText("Nazwa_RU", node);
                    break;
                case "zh":
                    result = doc.ReadNodeText("Nazwa_ZH", node);
                    break;
                case "ar":
                    result = doc.ReadNodeText("Nazwa_AR", node);
                    break;
                default:
                    break;

            }
            // The fallback is what keeps seeded names from being empty when a translation is
            // missing. The finders pass false so that they compare the exact language only.
            if (bDefault && string.IsNullOrWhiteSpace(result))
            {
                result = doc.ReadNodeText("Nazwa", node);
            }

            return result;
        }
        /// <summary>
        /// Works like XmlGetLangName for the Opis elements, and the fallback goes to the plain
        /// Opis.
        /// </summary>
        public string XmlGetLangDescription(XMXmlDocument doc, XmlNode node, string lang, bool bDefault)
        {
            string result = string.Empty;
            switch (lang)
            {
                case "pl":
                    result = doc.ReadNodeText("Opis", node);
                    break;
                case "en":
                    result = doc.ReadNodeText("Opis_EN", node);
                    break;
                case "de":
                    result = doc.ReadNodeText("Opis_DE", node);
                    break;
                case "es":
                    result = doc.ReadNodeText("Opis_ES", node);
                    break;
                case "pt":
                    result = doc.ReadNodeText("Opis_PT", node);
                    break;
                case "ru":
                    result = doc.ReadNodeText("Opis_RU", node);
                    break;
                case "zh":
                    result = doc.ReadNodeText("Opis_ZH", node);
                    break;
                case "ar":
                    result = doc.ReadNodeText("Opis_AR", node);
                    break;
                default:
                    break;

            }
            if (bDefault && string.IsNullOrWhiteSpace(result))
            {
                result = doc.ReadNodeText("Opis", node);
            }
            return result;
        }
        /// <summary>
        /// Gives the interface's Connection member the connection inherited from the repository.
        /// </summary>
        SQLite.SQLiteAsyncConnection ISqlDataManager<Category, CategoryEntity>.Connection
        {
            get { return Connection; }
        }
    }

}
