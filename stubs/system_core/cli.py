"""Заменитель двери продукта: настоящую серверную часть здесь не достать.

Отдает манифест, в котором есть все виды полей и все раскладки карточек, какие рисует окно,
и по-настоящему выполняет свои операции над переданными папками. Протокол описан один раз,
в src/Core/Door.cs (сторона окна); этот файл на нем говорит.
"""
import argparse
import fnmatch
import json
import os
import shutil
import sys
import tarfile
import time
import traceback
import zipfile

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
PATHS = {"root": ROOT, **{k: os.path.join(ROOT, k) for k in ("input", "output", "logs", "report", "config", "workspace")}}
CODES = {"done": 0, "partial": 0, "stopped": 130, "refused": 2, "failed": 1}
KINDS = {"text": (".txt", ".md", ".log"), "data": (".json", ".csv", ".xml")}


# ---------- описание манифеста ----------

def opt(value, en, ru, icon="", tone=""):
    return {"value": value, "label": en, "label_ru": ru, "icon": icon, "tone": tone}

def field(fid, kind, group, en, ru, default, hint=("", ""), tip=("", ""), beside="", placeholder="",
          advanced=False, options=(), rng=None, obvious=False, min_selected=0):
    f = {"id": fid, "kind": kind, "group": group, "beside": beside, "label": en, "label_ru": ru,
         "hint": hint[0], "hint_ru": hint[1], "tooltip": tip[0], "tooltip_ru": tip[1],
         "placeholder": placeholder, "default": default, "advanced": advanced, "options": list(options),
         "obvious": obvious, "min_selected": min_selected}
    if kind == "number":  # границы и шаг есть только у числовых полей
        f["min"], f["max"], f["step"] = rng
    return f

def node(nid, en, ru, about, icon, runs=True, kind="", block=("", ""), beside="", direct=False,
         fields=(), children=(), tip=("", "")):
    return {"id": nid, "title": en, "title_ru": ru, "description": about[0], "description_ru": about[1],
            "tooltip": tip[0], "tooltip_ru": tip[1], "kind": kind, "icon": icon, "block": block[0],
            "block_ru": block[1], "beside": beside, "runs": runs, "direct": direct, "workbench": False,
            "fields": list(fields), "children": list(children)}

def manifest():
    look, copying = ("Overview", "Обзор"), ("Copying", "Копирование")
    files = node("files", "Files", "Файлы", ("Look at folders and copy files", "Просмотр папок и копирование файлов"),
                 "folder-open", runs=False, children=[
        node("list", "List", "Список", ("First level of the source", "Первый уровень источника"), "list", block=look),
        node("sizes", "Sizes", "Размеры", ("Files and bytes in both folders", "Файлы и байты в обеих папках"), "ruler", block=look),
        node("copy", "Copy", "Копировать", ("Copy files from source to target", "Копирует файлы из источника в цель"),
             "copy", block=copying, fields=[
            field("pattern", "select", "source", "Files", "Файлы", "*", options=[
                opt("*", "All files", "Все файлы"), opt("*.txt", "Text (*.txt)", "Текст (*.txt)"),
                opt("*.log", "Logs (*.log)", "Журналы (*.log)")]),
            field("recursive", "checkbox", "source", "With subfolders", "С подпапками", True, beside="pattern", obvious=True),
            field("overwrite", "checkbox", "options", "Overwrite", "Перезаписывать", False,
                  hint=("Otherwise files already in the target are skipped", "Иначе файлы, что уже есть в цели, пропускаются")),
            field("suffix", "text", "output", "Name suffix", "Приписка к имени", "", placeholder="_copy",
                  hint=("Added before the extension", "Ставится перед расширением")),
            field("limit", "number", "run", "At most files", "Не больше файлов", 0, advanced=True, rng=(0, 10000, 10),
                  hint=("0 means no limit", "0 — без ограничения"))]),
        node("verify", "Verify", "Сверить", ("Names missing from the target", "Каких имен нет в цели"), "git-compare",
             block=copying, beside="copy", tip=("Compares the first level by name", "Сравнивает первый уровень по именам"))])
    pack = node("pack", "Archive", "Архив", ("Pack files and clean up", "Упаковка файлов и уборка"), "archive",
                runs=False, children=[
        node("pack", "Pack", "Упаковать", ("Pack source files into one archive", "Упаковывает файлы источника в один архив"),
             "package", block=("Packing", "Упаковка"), fields=[
            field("format", "radio", "format", "Format", "Формат", "zip", options=[
                opt("zip", "ZIP", "ZIP", "file-archive", "#3B82F6"), opt("tar", "TAR", "TAR", "package", "#D97706")]),
            field("kinds", "checkboxes", "source", "What to pack", "Что упаковать", ["text", "data"], min_selected=1, options=[
                opt("text", "Text (.txt .md .log)", "Текст (.txt .md .log)", "file-text"),
                opt("data", "Data (.json .csv .xml)", "Данные (.json .csv .xml)", "list"),
                opt("other", "Everything else", "Все остальное")]),
            field("level", "number", "options", "Compression", "Сжатие", 6, rng=(0, 9, 1),
                  hint=("ZIP only; TAR is not compressed", "Только для ZIP; TAR не сжимается")),
            field("name", "text", "output", "Archive name", "Имя архива", "archive", placeholder="archive",
                  hint=("Without extension", "Без расширения"))]),
        node("remove", "Remove", "Удалить", ("Remove files by mask in the target", "Удаляет файлы по маске в цели"),
             "trash", kind="dangerous", block=("Removal", "Удаление"), fields=[
            field("mask", "text", "source", "Mask", "Маска", "*.tmp", placeholder="*.tmp"),
            field("dry", "checkbox", "options", "Only show", "Только показать", True,
                  hint=("List the files without removing them", "Перечислить файлы, ничего не удаляя"))])])
    checks = node("checks", "Checks", "Проверки", ("Long run and stop", "Долгий запуск и стоп"),
                  "gauge", runs=False, children=[
        node("long", "Long", "Долгая", ("Waits, honouring the stop", "Ждет и слушается стопа"), "timer",
             block=("Long", "Долгие"), fields=[
            field("seconds", "number", "run", "Seconds", "Секунд", 20, rng=(1, 600, 1))])])
    stats = node("stats", "Summary", "Сводка", ("Files in source and target", "Файлы в источнике и цели"), "file-text", direct=True)
    wipe = node("wipe_workspace", "Clear workspace", "Очистить workspace",
                ("Delete everything inside workspace", "Удаляет все внутри workspace"), "eraser", kind="dangerous")
    return {"version": "0.9-stand-in", "paths": PATHS, "nodes": [files, pack, checks, stats], "maintenance": [wipe]}


# ---------- вывод и протокол ----------

say = print  # обычная строка журнала

def event(**data):
    print("@door " + json.dumps(data, ensure_ascii=False))

class Outcome(Exception):
    """Досрочный конец операции: исход, сообщение и сколько не вышло."""
    def __init__(self, outcome, message="", failed=0):
        super().__init__(message)
        self.outcome, self.message, self.failed = outcome, message, failed

def human(n):
    if n < 1024:
        return f"{n} Б"
    for unit in ("КБ", "МБ", "ГБ"):
        n /= 1024
        if n < 1024 or unit == "ГБ":
            return f"{n:.1f} {unit}"

def need(folder, what):
    # Нет нужной папки — отказ до начала, ничего не тронуто.
    if not folder or not os.path.isdir(folder):
        raise Outcome("refused", f"{what}: нет папки «{folder}»" if folder else f"{what}: папка не задана")
    return folder

def aim(folder):
    # Цель заводится сама, но задана она должна быть.
    if not folder:
        raise Outcome("refused", "цель не задана")
    os.makedirs(folder, exist_ok=True)
    return folder

def asked(stop):
    """Окно просит остановиться, создав файл-сигнал."""
    return bool(stop) and os.path.exists(stop)

def walk(folder, recursive=True):
    """Файлы папки (полные пути, по порядку); без подпапок — только первый уровень."""
    if not folder or not os.path.isdir(folder):
        return []
    if not recursive:
        return sorted(e.path for e in os.scandir(folder) if e.is_file())
    return sorted(os.path.join(d, f) for d, _, names in os.walk(folder) for f in names)

def outcome_of(bad, message):
    """Что-то не вышло — partial с числом неудач, иначе done."""
    return ("partial", bad, message) if bad else ("done", 0, "")


# ---------- операции: (источник, цель, значения, стоп) -> (исход, не вышло, сообщение) ----------

def op_list(src, dst, v, stop):
    entries = sorted(os.scandir(need(src, "источник")), key=lambda e: (not e.is_dir(), e.name.lower()))
    for e in entries:
        say(f"[папка] {e.name}" if e.is_dir() else f"{e.name}  ({human(e.stat().st_size)})")
    return "done", 0, f"записей: {len(entries)}"

def tally(src, dst, sizes):
    """Сколько файлов (и байт) в источнике и цели; пустой или пропавшей папке — «папки нет»."""
    for title, folder in (("источник", src), ("цель", dst)):
        files = walk(folder)
        size = f", {human(sum(os.path.getsize(f) for f in files))}" if sizes else ""
        say(f"{title}: " + (f"файлов {len(files)}{size}" if folder and os.path.isdir(folder) else "папки нет")
            + f" — {folder or '(не задана)'}")
    return "done", 0, ""

def op_sizes(src, dst, v, stop):
    return tally(need(src, "источник"), dst, True)

def op_copy(src, dst, v, stop):
    need(src, "источник")
    aim(dst)
    skip = os.path.abspath(dst) + os.sep  # цель внутри источника не копируем саму в себя
    files = [f for f in walk(src, bool(v["recursive"]))
             if fnmatch.fnmatch(os.path.basename(f), v["pattern"]) and not f.startswith(skip)]
    files = files[:int(v["limit"])] if int(v["limit"]) > 0 else files
    copied = skipped = 0
    for i, path in enumerate(files, 1):
        if asked(stop):
            raise Outcome("stopped", f"остановлено по сигналу окна: скопировано {copied} из {len(files)}")
        stem, ext = os.path.splitext(os.path.relpath(path, src))
        to = os.path.join(dst, stem + v["suffix"] + ext)
        if os.path.exists(to) and not v["overwrite"]:
            say(f"пропущен (уже есть): {os.path.relpath(to, dst)}")
            skipped += 1
        else:
            os.makedirs(os.path.dirname(to), exist_ok=True)
            shutil.copy2(path, to)
            say(f"скопирован: {os.path.relpath(to, dst)}")
            copied += 1
        event(event="progress", share=i / len(files))
        event(event="pulse", text=f"файлов {i} / {len(files)}")
    if not files:
        say("подходящих файлов нет")
    return "done", 0, f"скопировано {copied}, пропущено {skipped}"

def op_verify(src, dst, v, stop):
    names = {e.name for e in os.scandir(need(src, "источник"))}
    have = {e.name for e in os.scandir(dst)} if dst and os.path.isdir(dst) else set()
    missing = sorted(names - have)
    for name in missing:
        say(f"нет в цели: {name}")
    say(f"сверено имен: {len(names)}, не хватает: {len(missing)}")
    return outcome_of(len(missing), f"не хватает в цели: {len(missing)}")

def op_pack(src, dst, v, stop):
    need(src, "источник")
    kinds = set(v["kinds"])
    if not kinds:
        raise Outcome("refused", "не выбрано, что упаковать")
    name = os.path.basename(str(v["name"]).strip()) or "archive"
    out = os.path.join(aim(dst), f"{name}.{v['format']}")

    kind = lambda path: next((k for k, e in KINDS.items() if os.path.splitext(path)[1].lower() in e), "other")
    files = [f for f in walk(src) if kind(f) in kinds and os.path.abspath(f) != os.path.abspath(out)]
    if v["format"] == "zip":
        box = zipfile.ZipFile(out, "w", zipfile.ZIP_DEFLATED, compresslevel=int(v["level"]))
    else:  # TAR не сжимается, уровень для него не важен
        box = tarfile.open(out, "w")
    total, halted = 0, False
    with box:
        for i, path in enumerate(files, 1):
            if halted := asked(stop):
                break
            arc = os.path.relpath(path, src).replace(os.sep, "/")
            box.write(path, arc) if isinstance(box, zipfile.ZipFile) else box.add(path, arc)
            total += os.path.getsize(path)
            say(f"упакован: {arc}")
            event(event="progress", share=i / len(files))
            event(event="pulse", text=f"файлов {i} / {len(files)} | объём {human(total)}")
    if halted:
        os.remove(out)  # недоделанный архив не оставляем
        raise Outcome("stopped", "остановлено по сигналу окна: недоделанный архив удален")
    say(f"архив: {out} ({human(os.path.getsize(out))}), файлов {len(files)}")
    return "done", 0, f"упаковано файлов: {len(files)}"

def op_remove(src, dst, v, stop):
    files = [f for f in walk(need(dst, "цель")) if fnmatch.fnmatch(os.path.basename(f), v["mask"])]
    bad = 0
    for path in files:
        if asked(stop):
            raise Outcome("stopped", "остановлено по сигналу окна", bad)
        rel = os.path.relpath(path, dst)
        if v["dry"]:
            say(f"будет удален: {rel}")
            continue
        try:
            os.remove(path)
            say(f"удален: {rel}")
        except OSError as err:
            bad += 1
            say(f"не удален: {rel} ({err.strerror})")
    say(f"подходит под маску «{v['mask']}»: {len(files)}" + (" (только показ)" if v["dry"] else ""))
    return outcome_of(bad, f"не удалено: {bad}")

def op_long(src, dst, v, stop):
    n = int(v["seconds"]) * 4
    for i in range(1, n + 1):
        if asked(stop):
            say(f"сигнал остановки на шаге {i - 1} из {n}")
            raise Outcome("stopped", "остановлено по сигналу окна")
        time.sleep(0.25)
        event(event="progress", share=i / n)
        if i % 4 == 0:
            say(f"прошло {i // 4} с")
            event(event="pulse", text=f"шаг {i} / {n} | осталось {(n - i) // 4}с")
    return "done", 0, ""

def op_stats(src, dst, v, stop):
    return tally(src, dst, False)

def op_wipe_workspace(src, dst, v, stop):
    entries = sorted(os.scandir(PATHS["workspace"]), key=lambda e: e.name)
    for e in entries:
        folder = e.is_dir() and not e.is_symlink()
        shutil.rmtree(e.path) if folder else os.remove(e.path)
        say(f"удалено: {e.name}" + ("/" if folder else ""))
    if not entries:
        say("workspace уже пуст")
    return "done", 0, f"удалено записей: {len(entries)}"


# ---------- запуск ----------

OPS = {name[3:]: fn for name, fn in list(globals().items()) if name.startswith("op_")}

def tree(nodes):
    for n in nodes:
        yield n
        yield from tree(n["children"])

def run(a):
    say(f"дверь: стенд {manifest()['version']}, операция {a.id}")
    try:
        if a.id not in OPS:
            raise Outcome("refused", f"неизвестная операция «{a.id}»")
        # Чего окно не прислало (или прислало пустым), берется из умолчаний манифеста; числа — в границах поля.
        m = manifest()
        fields = next(n["fields"] for n in tree(m["nodes"] + m["maintenance"]) if n["id"] == a.id and n["runs"])
        given = {}
        if a.values:
            try:
                with open(a.values, encoding="utf-8-sig") as fh:
                    given = dict(json.load(fh))
            except (OSError, ValueError, TypeError):
                raise Outcome("refused", f"файл значений «{a.values}» не прочитан как JSON-объект")
        values = {}
        for f in fields:
            x = f["default"] if given.get(f["id"]) is None else given[f["id"]]
            values[f["id"]] = min(max(float(x), f["min"]), f["max"]) if f["kind"] == "number" else x
        outcome, failed, message = OPS[a.id](a.source, a.target, values, a.stop)
    except Outcome as o:
        outcome, failed, message = o.outcome, o.failed, o.message
    except KeyboardInterrupt:
        outcome, failed, message = "stopped", 0, "прервано"
    except Exception as err:  # любая неожиданность — исход failed, подробности в stderr
        traceback.print_exc()
        outcome, failed, message = "failed", 0, f"{type(err).__name__}: {err}"
    if outcome == "refused":
        say(f"отказ: {message}")
    event(event="finished", outcome=outcome, failed=failed, message=message)
    if a.result:
        try:
            with open(a.result, "w", encoding="utf-8") as fh:
                json.dump({"outcome": outcome, "failed": failed, "message": message}, fh, ensure_ascii=False)
        except OSError as err:
            print(f"итог не записан: {err}", file=sys.stderr)
    return CODES[outcome]

def main():
    sys.stdout.reconfigure(encoding="utf-8", line_buffering=True)
    sys.stderr.reconfigure(encoding="utf-8")
    for p in PATHS.values():
        os.makedirs(p, exist_ok=True)
    ap = argparse.ArgumentParser(prog="browsers_cli.cmd", description="Дверь-заменитель для окна")
    sub = ap.add_subparsers(dest="cmd", required=True)
    sub.add_parser("manifest", help="напечатать манифест")
    r = sub.add_parser("run", help="выполнить операцию")
    r.add_argument("id")
    for name in ("source", "target", "values", "result", "stop"):
        r.add_argument("--" + name, default="")
    a = ap.parse_args()
    if a.cmd == "manifest":
        print(json.dumps(manifest(), ensure_ascii=False, indent=1))
        return 0
    return run(a)

if __name__ == "__main__":
    sys.exit(main())
