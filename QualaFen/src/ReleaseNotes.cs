/*
 * Supplies the wording and text direction for one release's notes window: a title and message, a
 * fixed set of feature highlights, and a "coming soon" section, each stored per language tag. Each
 * getter looks up the requested tag and uses that entry only if it has the expected number of
 * strings. Otherwise it falls back to the English entry, so a missing, null or malformed
 * translation shows English instead of failing. Only the "ar" tag is laid out right to left, and
 * every fallback to English is left to right. GetHighlights chooses its strings and direction
 * once, stores them on a HighlightsState, then has that object build one highlight per Features
 * entry. The version helpers compare against, return, or build a web address from the single
 * release constant.
 */
using Ixvanix.App.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

/// <summary>The wording the release notes window shows, for the named release.
/// A language left out simply shows in English.</summary>
internal static partial class ReleaseNotes {

    /// <summary>
    /// The single release all the wording below is written for. IsCurrentVersion matches it with an
    /// exact, case-sensitive string comparison, so a caller's value with a prefix, padding or
    /// different separators does not match. ReleaseNotesUrl builds its path from this value, so
    /// changing it also changes the address returned.
    /// </summary>
    private const string HighlightsRelease = "2026.12.1";

    /// <summary>
    /// One entry per highlight, in display order, holding an icon resource name and a centering
    /// flag. Its length sets how many strings each Highlights entry must have: LinesFor accepts a
    /// translation only with exactly two strings per feature, which is six for these three entries.
    /// Each tuple is passed with its zero-based position to HighlightsState.CreateHighlight.
    /// </summary>
    private static readonly (string Icon, bool Centered)[] Features = {
        ("WhatsNewIndicatorIcon", true),
        ("WhatsNewChartIcon", false),
        ("WhatsNewWrenchIcon", false),
    };

    /// <summary>
    /// Each value is exactly [title, message]. GetNotes uses an entry only when it has two strings,
    /// and reads the "en" entry by indexer as the fallback, so that key must stay while the table
    /// is non-empty. Keys are matched exactly and case-sensitively, so "pt" and "pt-BR" are
    /// separate entries and "PT" finds neither.
    /// </summary>
    private static readonly Dictionary<string, string[]> Notes = new Dictionary<string, string[]> {
        ["en"] = new[] { "A few things we missed, now fixed", "When we moved from TradingView's charts to our own, we overlooked a few things the old charts could do. Thank you for telling us. If you find anything else, please write to us through the contact form at product.example/contact." },
        ["ar"] = new[] { "أشياء فاتتنا، وقد أصلحناها", "عندما انتقلنا من رسوم TradingView البيانية إلى رسومنا الخاصة، فاتتنا بعض الأشياء التي كانت الرسوم القديمة تقوم بها. شكرًا لإخبارنا. إذا وجدت أي شيء آخر، فيُرجى مراسلتنا عبر نموذج الاتصال على product.example/contact." },
        ["bg"] = new[] { "Пропуснатото вече е поправено", "Когато преминахме от графиките на TradingView към нашите собствени, пропуснахме някои неща, които старите графики можеха. Благодарим ви, че ни казахте. Ако откриете още нещо, пишете ни чрез формата за контакт на product.example/contact." },
        ["cs"] = new[] { "Co nám uniklo, je opraveno", "Při přechodu z grafů TradingView na vlastní jsme přehlédli několik věcí, které staré grafy uměly. Děkujeme, že jste nám dali vědět. Pokud najdete ještě něco, napište nám přes kontaktní formulář na product.example/contact." },
        ["da"] = new[] { "Det, vi overså, er nu rettet", "Da vi skiftede fra TradingViews grafer til vores egne, overså vi nogle ting, de gamle grafer kunne. Tak, fordi du gav os besked. Finder du mere, så skriv til os via kontaktformularen på product.example/contact." },
        ["de"] = new[] { "Was wir übersehen haben, ist jetzt behoben", "Beim Wechsel von den Charts von TradingView zu unseren eigenen haben wir einiges übersehen, was die alten Charts konnten. Danke, dass Sie es uns gesagt haben. Wenn Ihnen noch etwas auffällt, schreiben Sie uns über das Kontaktformular auf product.example/contact." },
        ["el"] = new[] { "Όσα μας ξέφυγαν, τώρα διορθώθηκαν", "Όταν περάσαμε από τα διαγράμματα του TradingView στα δικά μας, μας ξέφυγαν ορισμένα πράγματα που έκαναν τα παλιά διαγράμματα. Σας ευχαριστούμε που μας το είπατε. Αν βρείτε κάτι ακόμη, γράψτε μας μέσω της φόρμας επικοινωνίας στο product.example/contact." },
        ["es"] = new[] { "Lo que se nos pasó, ya está arreglado", "Al pasar de los gráficos de TradingView a los nuestros, se nos pasaron algunas cosas que hacían los gráficos anteriores. Gracias por avisarnos. Si encuentras algo más, escríbenos mediante el formulario de contacto en product.example/contact." },
        ["fi"] = new[] { "Ohi menneet asiat on nyt korjattu", "Kun siirryimme TradingViewn kaavioista omiimme, meiltä jäi huomaamatta muutama asia, jotka vanhat kaaviot osasivat. Kiitos, että kerroit meille. Jos löydät vielä jotain, kirjoita meille yhteydenottolomakkeella osoitteessa product.example/contact." },
        ["fr"] = new[] { "Ce qui nous avait échappé est corrigé", "En passant des graphiques de TradingView aux nôtres, nous avons oublié certaines choses que faisaient les anciens graphiques. Merci de nous l'avoir signalé. Si vous trouvez autre chose, écrivez-nous via le formulaire de contact sur product.example/contact." },
        ["hi"] = new[] { "जो छूट गया था, अब ठीक है", "TradingView के चार्ट से अपने चार्ट पर जाते समय हमसे कुछ ऐसी चीज़ें छूट गईं जो पुराने चार्ट करते थे। हमें बताने के लिए धन्यवाद। अगर आपको कुछ और मिले, तो product.example/contact पर संपर्क फ़ॉर्म से हमें लिखें।" },
        ["hr"] = new[] { "Ono što smo propustili sada je popravljeno", "Pri prelasku s grafikona TradingViewa na vlastite propustili smo nekoliko stvari koje su stari grafikoni mogli. Hvala što ste nam javili. Ako pronađete još nešto, pišite nam putem obrasca za kontakt na product.example/contact." },
        ["hu"] = new[] { "Amit elsőre kihagytunk, most javítottuk", "Amikor a TradingView grafikonjairól a sajátjainkra váltottunk, néhány dolog elkerülte a figyelmünket, amit a régi grafikonok tudtak. Köszönjük, hogy jelezte. Ha mást is talál, írjon nekünk a kapcsolatfelvételi űrlapon: product.example/contact." },
        ["id"] = new[] { "Yang terlewat, kini sudah diperbaiki", "Saat beralih dari grafik TradingView ke grafik kami sendiri, kami melewatkan beberapa hal yang bisa dilakukan grafik lama. Terima kasih sudah memberi tahu kami. Jika Anda menemukan hal lain, kirimkan pesan melalui formulir kontak di product.example/contact." },
        ["it"] = new[] { "Ciò che ci era sfuggito ora è corretto", "Passando dai grafici di TradingView ai nostri, ci sono sfuggite alcune cose che i vecchi grafici facevano. Grazie per avercelo segnalato. Se trovi altro, scrivici tramite il modulo di contatto su product.example/contact." },
        ["ja"] = new[] { "見落としていた点を修正しました", "TradingView のチャートから独自のチャートに移行した際、以前のチャートでできていたことをいくつか見落としていました。ご報告ありがとうございます。ほかにもお気づきの点があれば、product.example/contact のお問い合わせフォームからお知らせください。" },
        ["ko"] = new[] { "놓쳤던 부분을 고쳤습니다", "TradingView 차트에서 자체 차트로 옮기면서 이전 차트가 하던 몇 가지를 놓쳤습니다. 알려 주셔서 감사합니다. 다른 문제를 발견하시면 product.example/contact의 문의 양식으로 알려 주세요." },
        ["lt"] = new[] { "Tai, ką praleidome, jau pataisyta", "Pereidami nuo TradingView grafikų prie savų, praleidome kelis dalykus, kuriuos mokėjo senieji grafikai. Ačiū, kad pranešėte. Jei rasite dar ką nors, parašykite mums per kontaktų formą product.example/contact." },
        ["nb"] = new[] { "Det vi overså, er nå rettet", "Da vi gikk fra TradingViews grafer til våre egne, overså vi noen ting de gamle grafene kunne. Takk for at du sa ifra. Finner du noe mer, skriv til oss via kontaktskjemaet på product.example/contact." },
        ["nl"] = new[] { "Wat we over het hoofd zagen, is nu opgelost", "Bij de overstap van de grafieken van TradingView naar onze eigen grafieken hebben we een paar dingen over het hoofd gezien die de oude grafieken konden. Bedankt dat u het ons liet weten. Vindt u nog iets, schrijf ons dan via het contactformulier op product.example/contact." },
        ["pl"] = new[] { "To, co przeoczyliśmy, jest już poprawione", "Przechodząc z wykresów TradingView na własne, przeoczyliśmy kilka rzeczy, które potrafiły stare wykresy. Dziękujemy za zgłoszenia. Jeśli znajdziesz coś jeszcze, napisz do nas przez formularz kontaktowy na product.example/contact." },
        ["pt"] = new[] { "O que nos escapou já está corrigido", "Ao passarmos dos gráficos do TradingView para os nossos, escaparam-nos algumas coisas que os gráficos antigos faziam. Obrigado por nos avisar. Se encontrar mais alguma coisa, escreva-nos através do formulário de contacto em product.example/contact." },
        ["pt-BR"] = new[] { "O que deixamos passar já foi corrigido", "Ao trocar os gráficos do TradingView pelos nossos, deixamos passar algumas coisas que os gráficos antigos faziam. Obrigado por nos avisar. Se encontrar mais alguma coisa, escreva para nós pelo formulário de contato em product.example/contact." },
        ["ro"] = new[] { "Ce ne scăpase este acum reparat", "Când am trecut de la graficele TradingView la ale noastre, ne-au scăpat câteva lucruri pe care le făceau graficele vechi. Vă mulțumim că ne-ați spus. Dacă mai găsiți ceva, scrieți-ne prin formularul de contact de pe product.example/contact." },
        ["ru"] = new[] { "То, что мы упустили, исправлено", "При переходе с графиков TradingView на собственные мы упустили несколько вещей, которые умели старые графики. Спасибо, что сообщили нам. Если найдёте что-то ещё, напишите нам через форму обратной связи на product.example/contact." },
        ["sk"] = new[] { "To, čo nám ušlo, je opravené", "Pri prechode z grafov TradingView na vlastné nám ušlo niekoľko vecí, ktoré staré grafy dokázali. Ďakujeme, že ste nám dali vedieť. Ak nájdete ešte niečo, napíšte nám cez kontaktný formulár na product.example/contact." },
        ["sv"] = new[] { "Det vi missade är nu åtgärdat", "När vi gick från TradingViews diagram till våra egna missade vi några saker som de gamla diagrammen kunde. Tack för att du sa till. Hittar du något mer, skriv till oss via kontaktformuläret på product.example/contact." },
        ["th"] = new[] { "สิ่งที่เราพลาดไป แก้ไขแล้ว", "ตอนที่เราย้ายจากกราฟของ TradingView มาใช้กราฟของเราเอง เราพลาดบางอย่างที่กราฟเดิมทำได้ ขอบคุณที่แจ้งให้เราทราบ หากพบสิ่งอื่นอีก โปรดเขียนถึงเราผ่านแบบฟอร์มติดต่อที่ product.example/contact" },
        ["tr"] = new[] { "Gözden kaçanlar artık düzeltildi", "TradingView grafiklerinden kendi grafiklerimize geçerken eski grafiklerin yapabildiği bazı şeyleri gözden kaçırdık. Bize bildirdiğiniz için teşekkürler. Başka bir şey bulursanız product.example/contact adresindeki iletişim formundan bize yazın." },
        ["uk"] = new[] { "Те, що ми пропустили, виправлено", "Переходячи з графіків TradingView на власні, ми пропустили кілька речей, які вміли старі графіки. Дякуємо, що повідомили нам. Якщо знайдете ще щось, напишіть нам через форму зворотного зв’язку на product.example/contact." },
        ["vi"] = new[] { "Những gì chúng tôi bỏ sót đã được sửa", "Khi chuyển từ biểu đồ của TradingView sang biểu đồ của riêng mình, chúng tôi đã bỏ sót một vài điều mà biểu đồ cũ làm được. Cảm ơn bạn đã báo cho chúng tôi. Nếu bạn thấy điều gì khác, hãy viết cho chúng tôi qua biểu mẫu liên hệ tại product.example/contact." },
        ["zh"] = new[] { "之前遗漏的问题已修复", "从 TradingView 的图表切换到我们自己的图表时，我们遗漏了旧图表能做的一些事情。感谢您告诉我们。如果您发现其他问题，请通过 product.example/contact 上的联系表单告诉我们。" },
    };

    private static readonly Dictionary<string, string[]> Highlights = new Dictionary<string, string[]> {
        ["en"] = new[] { "Add an indicator more than once", "Click it again in Indicators to add another: EMA\u00A09, 21 and 50 on one chart.", "Every line in its own color", "A new line takes a color not yet on the chart; a second EMA starts at 21.", "Mouse wheel on the price scale fixed", "Roll it up to stretch the candles and down to squeeze them, as over the chart." },
        ["ar"] = new[] { "أضف المؤشر نفسه أكثر من مرة", "انقر عليه مجددًا في «المؤشرات» لإضافة نسخة أخرى: EMA\u00A09 و21 و50 على رسم بياني واحد.", "لكل خط لونه الخاص", "يأخذ الخط الجديد لونًا غير موجود على الرسم البياني، ويبدأ EMA الثاني من 21.", "إصلاح عجلة الفأرة على مقياس السعر", "أدرها لأعلى لتمديد الشموع ولأسفل لضغطها، كما فوق الرسم البياني." },
        ["bg"] = new[] { "Добавете индикатор повече от веднъж", "Щракнете го отново в „Индикатори“, за да добавите още един: EMA\u00A09, 21 и 50 на една графика.", "Всяка линия в свой цвят", "Новата линия получава цвят, който го няма на графиката; втората EMA започва от 21.", "Колелцето на мишката върху ценовата скала е поправено", "Нагоре разтяга свещите, надолу ги свива, както над графиката." },
        ["cs"] = new[] { "Přidejte indikátor vícekrát", "Klikněte na něj v nabídce Indikátory znovu a přidáte další: EMA\u00A09, 21 a 50 v jednom grafu.", "Každá čára má vlastní barvu", "Nová čára dostane barvu, která v grafu ještě není; druhá EMA začíná na 21.", "Kolečko myši na cenové škále opraveno", "Nahoru svíčky roztáhne, dolů je stlačí, stejně jako nad grafem." },
        ["da"] = new[] { "Tilføj en indikator flere gange", "Klik på den igen under Indikatorer for at tilføje en til: EMA\u00A09, 21 og 50 på samme graf.", "Hver linje i sin egen farve", "En ny linje får en farve, der ikke allerede er på grafen; en anden EMA starter ved 21.", "Musehjulet på prisskalaen er rettet", "Rul op for at strække lysene og ned for at presse dem sammen, som over grafen." },
        ["de"] = new[] { "Indikatoren mehrfach hinzufügen", "Unter Indikatoren erneut anklicken, um einen weiteren hinzuzufügen: EMA\u00A09, 21 und 50 in einem Chart.", "Jede Linie in eigener Farbe", "Eine neue Linie bekommt eine Farbe, die im Chart noch fehlt; die zweite EMA beginnt bei 21.", "Mausrad auf der Preisskala korrigiert", "Nach oben gedreht streckt es die Kerzen, nach unten staucht es sie, wie über dem Chart." },
        ["el"] = new[] { "Προσθέστε έναν δείκτη πολλές φορές", "Κάντε ξανά κλικ σε αυτόν στους Δείκτες για να προσθέσετε άλλον: EMA\u00A09, 21 και 50 σε ένα διάγραμμα.", "Κάθε γραμμή με το δικό της χρώμα", "Μια νέα γραμμή παίρνει χρώμα που δεν υπάρχει στο διάγραμμα· ο δεύτερος EMA ξεκινά από 21.", "Διορθώθηκε η ροδέλα του ποντικιού στην κλίμακα τιμών", "Προς τα πάνω τεντώνει τα κεριά, προς τα κάτω τα συμπιέζει, όπως πάνω στο διάγραμμα." },
        ["es"] = new[] { "Añade un indicador más de una vez", "Haz clic de nuevo en él en Indicadores para añadir otro: EMA\u00A09, 21 y 50 en un gráfico.", "Cada línea con su propio color", "Una línea nueva toma un color que aún no está en el gráfico; la segunda EMA empieza en 21.", "Rueda del ratón en la escala de precios corregida", "Hacia arriba estira las velas y hacia abajo las comprime, igual que sobre el gráfico." },
        ["fi"] = new[] { "Lisää indikaattori useammin kuin kerran", "Napsauta sitä uudelleen Indikaattoreissa lisätäksesi toisen: EMA\u00A09, 21 ja 50 samaan kaavioon.", "Jokainen viiva omalla värillään", "Uusi viiva saa värin, jota kaaviossa ei vielä ole; toinen EMA alkaa arvosta 21.", "Hiiren rulla hinta-asteikolla korjattu", "Ylöspäin se venyttää kynttilöitä ja alaspäin puristaa niitä, kuten kaavion päällä." },
        ["fr"] = new[] { "Ajoutez un indicateur plusieurs fois", "Cliquez à nouveau dessus dans Indicateurs pour en ajouter un autre : EMA\u00A09, 21 et 50 sur un graphique.", "Chaque ligne dans sa propre couleur", "Une nouvelle ligne prend une couleur absente du graphique ; la deuxième EMA commence à 21.", "Molette de la souris sur l'échelle de prix corrigée", "Vers le haut, elle étire les bougies, vers le bas, elle les resserre, comme sur le graphique." },
        ["hi"] = new[] { "एक संकेतक को एक से अधिक बार जोड़ें", "एक और जोड़ने के लिए संकेतक में उस पर फिर क्लिक करें: एक चार्ट पर EMA\u00A09, 21 और 50।", "हर रेखा का अपना रंग", "नई रेखा ऐसा रंग लेती है जो चार्ट पर पहले से न हो; दूसरा EMA 21 से शुरू होता है।", "मूल्य स्केल पर माउस व्हील ठीक किया गया", "ऊपर घुमाने पर कैंडल फैलती हैं और नीचे घुमाने पर सिकुड़ती हैं, जैसे चार्ट पर।" },
        ["hr"] = new[] { "Dodajte indikator više puta", "Ponovno ga kliknite u izborniku Indikatori da biste dodali još jedan: EMA\u00A09, 21 i 50 na jednom grafikonu.", "Svaka linija u svojoj boji", "Nova linija dobiva boju koje još nema na grafikonu; druga EMA počinje od 21.", "Kotačić miša na ljestvici cijena popravljen", "Prema gore razvlači svijeće, prema dolje ih sabija, kao i iznad grafikona." },
        ["hu"] = new[] { "Egy indikátor többször is hozzáadható", "Kattintson rá újra az Indikátorok között egy újabb hozzáadásához: EMA\u00A09, 21 és 50 egy grafikonon.", "Minden vonal saját színnel", "Az új vonal olyan színt kap, amely még nincs a grafikonon; a második EMA 21-ről indul.", "Javítottuk az egérgörgőt az árskálán", "Felfelé görgetve megnyújtja a gyertyákat, lefelé összenyomja őket, mint a grafikon fölött." },
        ["id"] = new[] { "Tambahkan indikator lebih dari sekali", "Klik lagi di Indikator untuk menambah satu lagi: EMA\u00A09, 21, dan 50 dalam satu grafik.", "Setiap garis dengan warnanya sendiri", "Garis baru mendapat warna yang belum ada di grafik; EMA kedua dimulai dari 21.", "Roda mouse di skala harga diperbaiki", "Gulir ke atas untuk merenggangkan lilin dan ke bawah untuk merapatkannya, seperti di atas grafik." },
        ["it"] = new[] { "Aggiungi un indicatore più volte", "Fai di nuovo clic su di esso in Indicatori per aggiungerne un altro: EMA\u00A09, 21 e 50 su un grafico.", "Ogni linea con il suo colore", "Una nuova linea prende un colore non ancora presente sul grafico; la seconda EMA parte da 21.", "Rotella del mouse sulla scala dei prezzi corretta", "Verso l'alto allunga le candele, verso il basso le comprime, come sopra il grafico." },
        ["ja"] = new[] { "同じインジケーターを複数追加", "インジケーターでもう一度クリックすると追加されます。1 つのチャートに EMA\u00A09、21、50 など。", "ラインごとに異なる色", "新しいラインはチャートにまだない色になります。2 本目の EMA は 21 から始まります。", "価格スケール上のマウスホイールを修正", "上に回すとローソク足が伸び、下に回すと縮みます。チャート上と同じ動きです。" },
        ["ko"] = new[] { "같은 지표를 여러 번 추가", "지표에서 다시 클릭하면 하나 더 추가됩니다. 한 차트에 EMA\u00A09, 21, 50.", "선마다 고유한 색상", "새 선은 차트에 아직 없는 색을 사용합니다. 두 번째 EMA는 21에서 시작합니다.", "가격 눈금의 마우스 휠 수정", "위로 굴리면 캔들이 늘어나고 아래로 굴리면 줄어듭니다. 차트 위와 같습니다." },
        ["lt"] = new[] { "Pridėkite indikatorių kelis kartus", "Spustelėkite jį dar kartą Indikatoriuose ir pridėsite dar vieną: EMA\u00A09, 21 ir 50 viename grafike.", "Kiekviena linija savo spalva", "Nauja linija gauna spalvą, kurios grafike dar nėra; antrasis EMA prasideda nuo 21.", "Pataisytas pelės ratukas kainų skalėje", "Sukant aukštyn žvakės ištempiamos, žemyn suspaudžiamos, kaip ir virš grafiko." },
        ["nb"] = new[] { "Legg til en indikator flere ganger", "Klikk på den igjen under Indikatorer for å legge til en til: EMA\u00A09, 21 og 50 i samme graf.", "Hver linje i sin egen farge", "En ny linje får en farge som ikke allerede er i grafen; en andre EMA starter på 21.", "Musehjulet på prisskalaen er rettet", "Rull opp for å strekke lysene og ned for å presse dem sammen, som over grafen." },
        ["nl"] = new[] { "Voeg een indicator meer dan eens toe", "Klik er opnieuw op bij Indicatoren om er nog een toe te voegen: EMA\u00A09, 21 en 50 in één grafiek.", "Elke lijn in een eigen kleur", "Een nieuwe lijn krijgt een kleur die nog niet in de grafiek staat; een tweede EMA begint bij 21.", "Muiswiel op de prijsschaal hersteld", "Omhoog rekt de kaarsen uit, omlaag drukt ze samen, net als boven de grafiek." },
        ["pl"] = new[] { "Dodaj wskaźnik więcej niż raz", "Kliknij go ponownie w menu Wskaźniki, aby dodać kolejny: EMA\u00A09, 21 i 50 na jednym wykresie.", "Każda linia we własnym kolorze", "Nowa linia dostaje kolor, którego jeszcze nie ma na wykresie; druga EMA zaczyna od 21.", "Poprawione kółko myszy na skali cen", "W górę rozciąga świece, w dół je ściska, tak jak nad wykresem." },
        ["pt"] = new[] { "Adicione um indicador mais do que uma vez", "Clique nele de novo em Indicadores para adicionar outro: EMA\u00A09, 21 e 50 num só gráfico.", "Cada linha com a sua cor", "Uma linha nova recebe uma cor que ainda não está no gráfico; a segunda EMA começa em 21.", "Roda do rato na escala de preço corrigida", "Para cima estica as velas, para baixo comprime-as, tal como sobre o gráfico." },
        ["pt-BR"] = new[] { "Adicione um indicador mais de uma vez", "Clique nele de novo em Indicadores para adicionar outro: EMA\u00A09, 21 e 50 em um só gráfico.", "Cada linha com sua própria cor", "Uma linha nova recebe uma cor que ainda não está no gráfico; a segunda EMA começa em 21.", "Roda do mouse na escala de preço corrigida", "Para cima estica os candles, para baixo comprime, como sobre o gráfico." },
        ["ro"] = new[] { "Adăugați un indicator de mai multe ori", "Faceți din nou clic pe el în Indicatori pentru a adăuga încă unul: EMA\u00A09, 21 și 50 pe un grafic.", "Fiecare linie în culoarea ei", "O linie nouă primește o culoare care nu e încă pe grafic; a doua EMA începe de la 21.", "Rotița mouse-ului pe scala prețului, reparată", "În sus întinde lumânările, în jos le comprimă, ca deasupra graficului." },
        ["ru"] = new[] { "Добавляйте индикатор несколько раз", "Нажмите на него ещё раз в меню «Индикаторы», чтобы добавить ещё один: EMA\u00A09, 21 и 50 на одном графике.", "У каждой линии свой цвет", "Новая линия получает цвет, которого ещё нет на графике; вторая EMA начинается с 21.", "Исправлено колесо мыши на шкале цен", "Вверх растягивает свечи, вниз сжимает, как и над графиком." },
        ["sk"] = new[] { "Pridajte indikátor viackrát", "Kliknite naň znova v ponuke Indikátory a pridáte ďalší: EMA\u00A09, 21 a 50 v jednom grafe.", "Každá čiara vo vlastnej farbe", "Nová čiara dostane farbu, ktorá v grafe ešte nie je; druhá EMA začína na 21.", "Koliesko myši na cenovej stupnici opravené", "Nahor sviečky roztiahne, nadol ich stlačí, rovnako ako nad grafom." },
        ["sv"] = new[] { "Lägg till en indikator flera gånger", "Klicka på den igen under Indikatorer för att lägga till en till: EMA\u00A09, 21 och 50 i samma diagram.", "Varje linje i sin egen färg", "En ny linje får en färg som inte redan finns i diagrammet; ett andra EMA börjar på 21.", "Mushjulet på prisskalan är åtgärdat", "Rulla uppåt för att sträcka ut ljusen och nedåt för att trycka ihop dem, som över diagrammet." },
        ["th"] = new[] { "เพิ่มอินดิเคเตอร์เดียวกันได้หลายครั้ง", "คลิกซ้ำในอินดิเคเตอร์เพื่อเพิ่มอีกตัว เช่น EMA\u00A09, 21 และ 50 บนกราฟเดียว", "ทุกเส้นมีสีของตัวเอง", "เส้นใหม่จะได้สีที่ยังไม่มีบนกราฟ และ EMA ตัวที่สองเริ่มที่ 21", "แก้ไขล้อเมาส์บนสเกลราคาแล้ว", "หมุนขึ้นเพื่อยืดแท่งเทียน หมุนลงเพื่อบีบ เหมือนกับบนกราฟ" },
        ["tr"] = new[] { "Bir göstergeyi birden fazla kez ekleyin", "Bir tane daha eklemek için Göstergeler'de ona yeniden tıklayın: tek grafikte EMA\u00A09, 21 ve 50.", "Her çizgi kendi renginde", "Yeni bir çizgi grafikte henüz olmayan bir renk alır; ikinci EMA 21'den başlar.", "Fiyat ölçeğinde fare tekerleği düzeltildi", "Yukarı çevirmek mumları uzatır, aşağı çevirmek sıkıştırır; grafiğin üzerindeki gibi." },
        ["uk"] = new[] { "Додавайте індикатор кілька разів", "Натисніть на нього ще раз у меню «Індикатори», щоб додати ще один: EMA\u00A09, 21 і 50 на одному графіку.", "Кожна лінія має свій колір", "Нова лінія отримує колір, якого ще немає на графіку; друга EMA починається з 21.", "Виправлено коліщатко миші на шкалі цін", "Угору розтягує свічки, униз стискає, як і над графіком." },
        ["vi"] = new[] { "Thêm một chỉ báo nhiều lần", "Nhấp lại vào nó trong Chỉ báo để thêm một cái nữa: EMA\u00A09, 21 và 50 trên một biểu đồ.", "Mỗi đường một màu riêng", "Đường mới nhận màu chưa có trên biểu đồ; EMA thứ hai bắt đầu từ 21.", "Đã sửa con lăn chuột trên thang giá", "Lăn lên để giãn nến, lăn xuống để nén lại, giống như trên biểu đồ." },
        ["zh"] = new[] { "同一指标可添加多次", "在“指标”中再次点击即可再添加一个：同一图表上的 EMA\u00A09、21 和 50。", "每条线都有自己的颜色", "新线条会使用图表上尚未使用的颜色；第二条 EMA 从 21 开始。", "修复价格刻度上的鼠标滚轮", "向上滚动拉伸 K 线，向下滚动压缩 K 线，与在图表上一致。" },
    };

    /// <summary>
    /// Each value is a heading followed by label/text pairs: [heading, label, text, label, text].
    /// GetUpcoming accepts a translation only if it has the same number of strings as the English
    /// entry. It appends a space to each label unless the label ends in a fullwidth colon, as the
    /// "ja" and "zh" labels do. The French labels already hold a no-break space before their colon,
    /// and they still get the trailing space.
    /// </summary>
    private static readonly Dictionary<string, string[]> Upcoming = new Dictionary<string, string[]> {
        ["en"] = new[] { "Coming soon", "Free:", "A strategy tester with ready-made strategies such as EMA cross and RSI. Your AI assistant will also be able to read your charts.", "Pro:", "An optional upgrade in which your AI assistant draws on your charts and builds and tests strategies with you. Everything free today stays free." },
        ["ar"] = new[] { "قريبًا", "مجانًا:", "أداة لاختبار الاستراتيجيات مع استراتيجيات جاهزة مثل تقاطع EMA وRSI. وسيتمكن مساعد الذكاء الاصطناعي الخاص بك أيضًا من قراءة رسومك البيانية.", "Pro:", "ترقية اختيارية يرسم فيها مساعد الذكاء الاصطناعي على رسومك البيانية، ويبني الاستراتيجيات ويختبرها معك. كل ما هو مجاني اليوم سيبقى مجانيًا." },
        ["bg"] = new[] { "Очаквайте скоро", "Безплатно:", "Тестер на стратегии с готови стратегии като пресичане на EMA и RSI. Вашият AI асистент също ще може да чете графиките ви.", "Pro:", "Надграждане по избор, с което вашият AI асистент рисува върху графиките ви и създава и тества стратегии заедно с вас. Всичко, което е безплатно днес, остава безплатно." },
        ["cs"] = new[] { "Připravujeme", "Zdarma:", "Tester strategií s hotovými strategiemi, jako je křížení EMA nebo RSI. Váš AI asistent bude také umět číst vaše grafy.", "Pro:", "Volitelné rozšíření, ve kterém váš AI asistent kreslí do vašich grafů a společně s vámi vytváří a testuje strategie. Vše, co je dnes zdarma, zůstane zdarma." },
        ["da"] = new[] { "Kommer snart", "Gratis:", "En strategitester med færdige strategier som EMA-kryds og RSI. Din AI-assistent vil også kunne læse dine grafer.", "Pro:", "En valgfri opgradering, hvor din AI-assistent tegner på dine grafer og bygger og tester strategier sammen med dig. Alt, der er gratis i dag, forbliver gratis." },
        ["de"] = new[] { "Demnächst", "Kostenlos:", "Ein Strategietester mit fertigen Strategien wie EMA-Kreuzung und RSI. Außerdem wird Ihr KI-Assistent Ihre Charts lesen können.", "Pro:", "Ein optionales Upgrade, mit dem Ihr KI-Assistent in Ihre Charts zeichnet und mit Ihnen Strategien entwickelt und testet. Alles, was heute kostenlos ist, bleibt kostenlos." },
        ["el"] = new[] { "Έρχεται σύντομα", "Δωρεάν:", "Ένας ελεγκτής στρατηγικών με έτοιμες στρατηγικές, όπως διασταύρωση EMA και RSI. Ο βοηθός AI σας θα μπορεί επίσης να διαβάζει τα διαγράμματά σας.", "Pro:", "Μια προαιρετική αναβάθμιση με την οποία ο βοηθός AI σας σχεδιάζει στα διαγράμματά σας και δημιουργεί και δοκιμάζει στρατηγικές μαζί σας. Ό,τι είναι δωρεάν σήμερα παραμένει δωρεάν." },
        ["es"] = new[] { "Próximamente", "Gratis:", "Un probador de estrategias con estrategias listas para usar, como el cruce de EMA y el RSI. Tu asistente de IA también podrá leer tus gráficos.", "Pro:", "Una mejora opcional con la que tu asistente de IA dibuja en tus gráficos y crea y prueba estrategias contigo. Todo lo que hoy es gratis seguirá siendo gratis." },
        ["fi"] = new[] { "Tulossa pian", "Ilmaiseksi:", "Strategiatestaaja valmiilla strategioilla, kuten EMA-risteyksellä ja RSI:llä. Tekoälyavustajasi pystyy myös lukemaan kaaviosi.", "Pro:", "Valinnainen päivitys, jolla tekoälyavustajasi piirtää kaavioihisi sekä rakentaa ja testaa strategioita kanssasi. Kaikki, mikä on tänään ilmaista, pysyy ilmaisena." },
        ["fr"] = new[] { "Bientôt disponible", "Gratuit\u00A0:", "Un testeur de stratégies avec des stratégies prêtes à l'emploi, comme le croisement d'EMA et le RSI. Votre assistant IA pourra aussi lire vos graphiques.", "Pro\u00A0:", "Une mise à niveau facultative grâce à laquelle votre assistant IA dessine sur vos graphiques, et crée et teste des stratégies avec vous. Tout ce qui est gratuit aujourd'hui le restera." },
        ["hi"] = new[] { "जल्द आ रहा है", "मुफ्त:", "तैयार रणनीतियों वाला एक स्ट्रैटेजी टेस्टर, जैसे EMA क्रॉस और RSI। आपका AI सहायक आपके चार्ट भी पढ़ सकेगा।", "Pro:", "एक वैकल्पिक अपग्रेड, जिसमें आपका AI सहायक आपके चार्ट पर ड्रॉ करता है और आपके साथ रणनीतियाँ बनाता और टेस्ट करता है। आज जो कुछ मुफ्त है, वह मुफ्त ही रहेगा।" },
        ["hr"] = new[] { "Uskoro", "Besplatno:", "Tester strategija s gotovim strategijama poput križanja EMA i RSI. Vaš AI asistent moći će i čitati vaše grafikone.", "Pro:", "Neobavezna nadogradnja u kojoj vaš AI asistent crta po vašim grafikonima te s vama gradi i testira strategije. Sve što je danas besplatno ostaje besplatno." },
        ["hu"] = new[] { "Hamarosan", "Ingyenes:", "Stratégiatesztelő kész stratégiákkal, például EMA-keresztezéssel és RSI-vel. Az AI-asszisztense a grafikonjait is el tudja majd olvasni.", "Pro:", "Opcionális bővítés, amellyel az AI-asszisztense rajzol a grafikonjaira, és Önnel együtt stratégiákat készít és tesztel. Ami ma ingyenes, az ingyenes is marad." },
        ["id"] = new[] { "Segera hadir", "Gratis:", "Penguji strategi dengan strategi siap pakai seperti persilangan EMA dan RSI. Asisten AI Anda juga akan dapat membaca grafik Anda.", "Pro:", "Peningkatan opsional yang membuat asisten AI Anda dapat menggambar di grafik Anda serta membuat dan menguji strategi bersama Anda. Semua yang gratis hari ini tetap gratis." },
        ["it"] = new[] { "Prossimamente", "Gratis:", "Un tester di strategie con strategie pronte all'uso, come l'incrocio di EMA e l'RSI. Il tuo assistente IA potrà anche leggere i tuoi grafici.", "Pro:", "Un upgrade facoltativo con cui il tuo assistente IA disegna sui tuoi grafici e crea e testa strategie insieme a te. Tutto ciò che oggi è gratuito resterà gratuito." },
        ["ja"] = new[] { "近日公開", "無料：", "EMA クロスや RSI などの既製ストラテジーを使えるストラテジーテスター。AI アシスタントがチャートを読み取れるようにもなります。", "Pro：", "AI アシスタントがチャートに描画し、一緒にストラテジーを作成・検証できるオプションのアップグレード。現在無料の機能は、今後も無料のままです。" },
        ["ko"] = new[] { "출시 예정", "무료:", "EMA 크로스, RSI 같은 기본 제공 전략을 갖춘 전략 테스터. AI 어시스턴트가 차트를 읽을 수도 있게 됩니다.", "Pro:", "AI 어시스턴트가 차트에 그림을 그리고 함께 전략을 만들고 테스트하는 선택형 업그레이드. 지금 무료인 기능은 앞으로도 무료입니다." },
        ["lt"] = new[] { "Netrukus", "Nemokamai:", "Strategijų testeris su paruoštomis strategijomis, pavyzdžiui, EMA susikirtimu ir RSI. Jūsų DI asistentas taip pat galės skaityti jūsų grafikus.", "Pro:", "Pasirenkamas atnaujinimas, su kuriuo jūsų DI asistentas piešia jūsų grafikuose ir kartu su jumis kuria bei testuoja strategijas. Viskas, kas šiandien nemokama, ir liks nemokama." },
        ["nb"] = new[] { "Kommer snart", "Gratis:", "En strategitester med ferdige strategier som EMA-kryss og RSI. AI-assistenten din vil også kunne lese grafene dine.", "Pro:", "En valgfri oppgradering der AI-assistenten din tegner på grafene dine og bygger og tester strategier sammen med deg. Alt som er gratis i dag, forblir gratis." },
        ["nl"] = new[] { "Binnenkort", "Gratis:", "Een strategietester met kant-en-klare strategieën zoals een EMA-kruising en RSI. Uw AI-assistent kan straks ook uw grafieken lezen.", "Pro:", "Een optionele upgrade waarmee uw AI-assistent op uw grafieken tekent en samen met u strategieën bouwt en test. Alles wat vandaag gratis is, blijft gratis." },
        ["pl"] = new[] { "Już wkrótce", "Za darmo:", "Tester strategii z gotowymi strategiami, takimi jak przecięcie EMA i RSI. Twój asystent AI będzie też mógł odczytywać Twoje wykresy.", "Pro:", "Opcjonalne rozszerzenie, dzięki któremu Twój asystent AI rysuje na Twoich wykresach oraz razem z Tobą tworzy i testuje strategie. Wszystko, co dziś jest darmowe, pozostanie darmowe." },
        ["pt"] = new[] { "Em breve", "Grátis:", "Um testador de estratégias com estratégias prontas a usar, como o cruzamento de EMA e o RSI. O seu assistente de IA também vai poder ler os seus gráficos.", "Pro:", "Uma atualização opcional com a qual o seu assistente de IA desenha nos seus gráficos e cria e testa estratégias consigo. Tudo o que hoje é grátis continuará grátis." },
        ["pt-BR"] = new[] { "Em breve", "Grátis:", "Um testador de estratégias com estratégias prontas, como cruzamento de EMA e RSI. Seu assistente de IA também vai poder ler seus gráficos.", "Pro:", "Um upgrade opcional em que seu assistente de IA desenha nos seus gráficos e cria e testa estratégias com você. Tudo o que é grátis hoje continuará grátis." },
        ["ro"] = new[] { "În curând", "Gratuit:", "Un tester de strategii cu strategii gata făcute, precum încrucișarea EMA și RSI. Asistentul dvs. AI va putea, de asemenea, să vă citească graficele.", "Pro:", "Un upgrade opțional prin care asistentul dvs. AI desenează pe graficele dvs. și construiește și testează strategii împreună cu dvs. Tot ce este gratuit astăzi rămâne gratuit." },
        ["ru"] = new[] { "Скоро", "Бесплатно:", "Тестер стратегий с готовыми стратегиями, например пересечением EMA и RSI. Ваш AI-ассистент также сможет читать ваши графики.", "Pro:", "Необязательное расширение, с которым ваш AI-ассистент рисует на ваших графиках, а также создаёт и тестирует стратегии вместе с вами. Всё, что бесплатно сегодня, останется бесплатным." },
        ["sk"] = new[] { "Pripravujeme", "Zadarmo:", "Tester stratégií s hotovými stratégiami, ako je kríženie EMA alebo RSI. Váš asistent s AI bude tiež vedieť čítať vaše grafy.", "Pro:", "Voliteľné rozšírenie, v ktorom váš asistent s AI kreslí do vašich grafov a spolu s vami vytvára a testuje stratégie. Všetko, čo je dnes zadarmo, zostane zadarmo." },
        ["sv"] = new[] { "Kommer snart", "Gratis:", "En strategitestare med färdiga strategier som EMA-korsning och RSI. Din AI-assistent kommer också att kunna läsa dina diagram.", "Pro:", "En valfri uppgradering där din AI-assistent ritar i dina diagram och bygger och testar strategier tillsammans med dig. Allt som är gratis i dag förblir gratis." },
        ["th"] = new[] { "เร็ว ๆ นี้", "ฟรี:", "เครื่องมือทดสอบกลยุทธ์พร้อมกลยุทธ์สำเร็จรูป เช่น EMA ตัดกันและ RSI และผู้ช่วย AI ของคุณจะอ่านกราฟของคุณได้ด้วย", "Pro:", "การอัปเกรดที่เลือกได้ ซึ่งให้ผู้ช่วย AI วาดบนกราฟของคุณ และสร้างและทดสอบกลยุทธ์ร่วมกับคุณ ทุกอย่างที่ฟรีในวันนี้จะยังคงฟรีต่อไป" },
        ["tr"] = new[] { "Çok yakında", "Ücretsiz:", "EMA kesişimi ve RSI gibi hazır stratejilerle bir strateji test aracı. Yapay zekâ asistanınız grafiklerinizi de okuyabilecek.", "Pro:", "Yapay zekâ asistanınızın grafiklerinize çizim yaptığı ve sizinle birlikte stratejiler oluşturup test ettiği isteğe bağlı bir yükseltme. Bugün ücretsiz olan her şey ücretsiz kalacak." },
        ["uk"] = new[] { "Незабаром", "Безкоштовно:", "Тестер стратегій із готовими стратегіями, як-от перетин EMA та RSI. Ваш AI-асистент також зможе читати ваші графіки.", "Pro:", "Необов’язкове розширення, з яким ваш AI-асистент малює на ваших графіках, а також створює й тестує стратегії разом із вами. Усе, що безкоштовне сьогодні, залишиться безкоштовним." },
        ["vi"] = new[] { "Sắp ra mắt", "Miễn phí:", "Trình kiểm thử chiến lược với các chiến lược có sẵn như giao cắt EMA và RSI. Trợ lý AI của bạn cũng sẽ đọc được biểu đồ của bạn.", "Pro:", "Bản nâng cấp tùy chọn, trong đó trợ lý AI của bạn vẽ lên biểu đồ và cùng bạn xây dựng, kiểm thử chiến lược. Mọi thứ miễn phí hôm nay sẽ vẫn miễn phí." },
        ["zh"] = new[] { "即将推出", "免费：", "策略测试器，内置 EMA 交叉、RSI 等现成策略。您的 AI 助手还将能够读取您的图表。", "Pro：", "一项可选升级，让您的 AI 助手在图表上绘图，并与您一起构建和测试策略。现在免费的功能将继续免费。" },
    };

    /// <summary>Whether <paramref name="release"/> is the one these wordings are
    /// written for.</summary>
    public static bool IsCurrentVersion(string release) => release == HighlightsRelease;

    /// <summary>
    /// Returns the same constant that IsCurrentVersion compares against, so passing this result to
    /// IsCurrentVersion always yields true.
    /// </summary>
    public static string CurrentVersion() => HighlightsRelease;

    /// <summary>The address the release's full notes live at, named with its dots as
    /// dashes.</summary>
    public static string ReleaseNotesUrl() =>
        "https://product.example/release-notes/" + HighlightsRelease.Replace('.', '-');

    /// <summary>
    /// This is a literal rather than Features.Length. It equals the number of items GetHighlights
    /// returns only while Features has three entries.
    /// </summary>
    public static int HighlightCount() => 3;

    /// <summary>
    /// Returns one ReleaseHighlight per Features entry, in the same order. A null or unknown
    /// language is accepted and yields the English strings laid out left to right.
    /// </summary>
    public static IReadOnlyList<ReleaseHighlight> GetHighlights(string language) {
        // The state object carries the chosen strings and direction to every CreateHighlight call.
        // The language lookup therefore runs once per GetHighlights call rather than once per
        // feature.
        var state = new HighlightsState();
        // LinesFor returns either the translation's own array or the English array instance
        // itself, never a copy. The next line depends on that.
        state.Lines = LinesFor(language);
        // On arrays, != compares references rather than contents, so this is true only when
        // LinesFor returned a translation. For example, "ar" with six strings gives RightToLeft.
        // If "ar" is missing or has the wrong count, the English instance comes back and the
        // direction stays LeftToRight, so English text is never laid out right to left. For "en"
        // itself the same instance matches, which also gives LeftToRight.
        state.Flow = state.Lines != Highlights["en"] ? FlowFor(language) : FlowDirection.LeftToRight;
        // The explicit Func binds CreateHighlight to the Select overload that also passes each
        // element's zero-based index, so the three features arrive as positions 0, 1 and 2. ToList
        // runs every CreateHighlight call before returning, so the caller receives finished items
        // rather than a deferred query.
        return Features.Select(new Func<(string Icon, bool Centered), int, ReleaseHighlight>(state.CreateHighlight)).ToList();
    }

    /// <summary>
    /// Returns null only when the Notes table has no entries. Otherwise it returns a title and
    /// message, in the requested language when a valid entry exists and in English when not.
    /// </summary>
    public static (string Title, string Text, FlowDirection Flow)? GetNotes(string language) {
        // A null result tells the caller there is nothing to show. It also keeps the English
        // fallback below from indexing an empty table.
        if (Notes.Count == 0)
            return null;
        // The null check comes first because Dictionary.TryGetValue throws ArgumentNullException
        // for a null key. The length check guarantees that indexes 0 and 1 exist. The direction
        // comes from the requested tag, so only a valid "ar" entry is right to left.
        if (language != null && Notes.TryGetValue(language, out string[] notes) && notes.Length == 2)
            return (notes[0], notes[1], FlowFor(language));
        // Reached for a null language, an unknown tag, or an entry without exactly two strings. It
        // reads "en" by indexer, which throws KeyNotFoundException if that key is absent. The
        // direction is fixed to LeftToRight to match the English text.
        return (Notes["en"][0], Notes["en"][1], FlowDirection.LeftToRight);
    }

    /// <summary>
    /// Returns the section heading, the label/text items and one shared direction, or null when the
    /// Upcoming table has no entries.
    /// </summary>
    public static (string Heading, IReadOnlyList<ReleaseSoonItem> Items, FlowDirection Flow)? GetUpcoming(string language) {
        // An empty table returns null before the "en" lookups below, which would otherwise throw.
        if (Upcoming.Count == 0)
            return null;
        // Chooses a tag rather than an array, so the direction below follows the language actually
        // shown. The English entry's length is the template: with five English strings, a
        // translation of three strings is rejected and "en" is used. The null check avoids
        // TryGetValue's ArgumentNullException. This line also reads Upcoming["en"], so that key
        // must be present.
        string chosen = language != null && Upcoming.TryGetValue(language, out string[] found) && found.Length == Upcoming["en"].Length
            ? language
            : "en";
        // Always one of the stored arrays, either the accepted translation or English.
        string[] lines = Upcoming[chosen];
        // Uses the chosen tag, not the requested one. A rejected "ar" entry therefore falls back
        // to English laid out LeftToRight.
        FlowDirection flow = FlowFor(chosen);
        var items = new List<ReleaseSoonItem>();
        // Skips the heading at index 0 and walks the rest in label/text steps of two. With five
        // strings, index 1 pairs with 2 and index 3 pairs with 4. The loop stops at index 5
        // because 6 < 5 is false, giving two items. A trailing string with no partner is never
        // read.
        for (int index = 1; index + 1 < lines.Length; index += 2) {
            // "Free:" becomes "Free: " and "Pro:" becomes "Pro: ", while "無料：" and "Pro：" end in a
            // fullwidth colon and stay unchanged.
            string label = lines[index].EndsWith("：") ? lines[index] : lines[index] + " ";
            // Every item carries the section's direction, so the labels and texts lay out the same
            // way as the heading.
            items.Add(new ReleaseSoonItem { Label = label, Text = lines[index + 1], Flow = flow });
        }
        // The heading is lines[0] and never becomes part of an item.
        return (lines[0], items, flow);
    }

    /// <summary>
    /// Only the exact tag "ar" gives RightToLeft. Any other value, including null, a differently
    /// cased tag or a regional form such as "ar-EG", gives LeftToRight.
    /// </summary>
    private static FlowDirection FlowFor(string language) =>
        language == "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

    /// <summary>
    /// Returns the translation only when its length equals Features.Length * 2. Otherwise it
    /// returns the English array. A null language never reaches TryGetValue, which would throw for
    /// a null key.
    /// </summary>
    private static string[] LinesFor(string language) {
        if (language != null && Highlights.TryGetValue(language, out string[] lines) && lines.Length == Features.Length * 2)
            return lines;
        // Returns the shared static English array, not a copy. GetHighlights relies on this
        // identity to detect the fallback, and any write to the returned array would change the
        // English wording for every later call.
        return Highlights["en"];
    }

    private sealed partial class HighlightsState {
        /// <summary>
        /// The title/text strings chosen for one GetHighlights call, either a valid translation or
        /// the English instance. There are two strings per Features entry.
        /// </summary>
        public string[] Lines;
        /// <summary>
        /// The direction chosen in GetHighlights. It is LeftToRight whenever Lines is the English
        /// instance, and it comes from FlowFor only for an accepted translation.
        /// </summary>
        public FlowDirection Flow;
    }
}
